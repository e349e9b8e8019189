/*
 * Drives the start screen from user data and a one-second tick. User updates refresh money, rating
 * and online count and reload two free-money countdowns, which each tick decrements and turns into
 * button and label state. Subscriptions made in Start are removed in OnDestroy so the static
 * events do not keep calling a destroyed panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StartPanel : MonoBehaviour {
    
    /// <summary>
    /// Sentinel for no user update yet; onTimer does nothing while the regular countdown holds it.
    /// </summary>
    private const int TIME_NOT_SET = -100;
	public Text moneyText;
	public Text ratingText;
    public Text freeMoneyRegularText;
    public Text freeMoneyDayText;
    public Button freeMoneyRegularButton;
    public Button freeMoneyDayButton;
    public Button vkButton;
    public GameObject regularIncMoneyGroup;
    public GameObject dayIncMoneyGroup;
    public GameObject adIncMoneyGroup;
    public Text countPlayersOnline;

    private int freeMoneyRegularSeconds = TIME_NOT_SET;
    private int freeMoneyDaySeconds = TIME_NOT_SET;

	private void Start () {
        UserVO.onChange += onChangeUserVO;

        Timer.onSecondTickCallback += onTimer;

        freeMoneyRegularButton.interactable = false;
        freeMoneyDayButton.interactable = false;

        freeMoneyRegularText.enabled = false;
        freeMoneyDayText.enabled = false;
    }

    private void OnDestroy() {
        UserVO.onChange -= onChangeUserVO;
        Timer.onSecondTickCallback -= onTimer;
    }

    private void onChangeUserVO(UserVO userVO) {
        ratingText.text = "я "+UserVO.getRating(userVO.multWin).ToString();
        moneyText.text = userVO.money.ToString();
        freeMoneyRegularSeconds = userVO.freeMoneyRegularSeconds;
        freeMoneyDaySeconds = userVO.freeMoneyDaySeconds;
        countPlayersOnline.text = userVO.countPlayersOnline.ToString();
    }

    private void invalidateTimerButton(int seconds, Button btn, Text txt) {
        btn.interactable = seconds <= 0;
        txt.enabled = seconds > 0;
        if (seconds > 0) {
            TimeSpan t = new TimeSpan(0, 0, seconds);
            // Picks the shortest format: 3725 s shows 1:02:05, 125 s shows 2:05, 45 s shows 45.
            txt.text = t.ToString(t.Hours > 0 ? @"h\:mm\:ss" : t.Minutes > 0 ? @"m\:ss" : "%s");
        }
    }

    private void onTimer() {
        // Both countdowns wait on the regular one, so the day timer also stays idle until a user
        // update.
        if (freeMoneyRegularSeconds == TIME_NOT_SET) {
            return;
        }
        // Counts down to -1 and then stops; 1 becomes 0, enabling the button and hiding its label.
        if (freeMoneyRegularSeconds >= 0) {
            freeMoneyRegularSeconds--;
            invalidateTimerButton(freeMoneyRegularSeconds, freeMoneyRegularButton, freeMoneyRegularText);
        }
        if (freeMoneyDaySeconds >= 0) {
            freeMoneyDaySeconds--;
            invalidateTimerButton(freeMoneyDaySeconds, freeMoneyDayButton, freeMoneyDayText);
        }
    }

}
