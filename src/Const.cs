/*
 * Integer codes for purchases and actions. Item purchases use small numbers; money packs start at
 * 1000.
 */
using UnityEngine;

public class Const {
    public class BUY {
        public const int GRENADE = 1;
        public const int DINAMITE = 2;
        public const int INC_LIFE = 3;
        public const int MONEY_600 = 1000;
        public const int MONEY_3000 = 1001;
        public const int MONEY_15000 = 1002;
    }
    public class ACTION {
        public const int GET_FREE_MONEY_DAY = 1;
        public const int GET_FREE_MONEY_REGULAR = 2;
    }
}
