/*
 * Shows the two fighters' health bars, names, turn owner and step count. Each invalidate call
 * tweens a bar from the last shown percent to the new one over one second with iTween and passes
 * the change to a Damage component. It then stores the new percent as the start of the next tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPanel : MonoBehaviour {
    
    public Text playerName;
    public Text enemyName;
    public Text playerPercent;
    public Text enemyPercent;
    public Slider playerPercentSlider;
    public Slider enemyPercentSlider;

    public Text stepCount;
    public Text stepBy;

    /// <summary>
    /// Last shown percents start at 0, so the first update animates up from empty and reports the
    /// full value as a change.
    /// </summary>
    private int lastPlayerPercent;
    private int lastEnemyPercent;
    public Text playerDamageText;
    public Text enemyDamageText;

    public string stepByEnemyTitle;

    private Color playerTextColor = Utils.createColor(252, 179, 4, 1);
    private Color enemyTextColor = Utils.createColor(23, 157, 213, 1);

    public void invalidatePlayer(PlayerVO vo) {
        animatePlayerPercent(lastPlayerPercent, vo.livePercent);
        this.playerName.text = vo.userName;
        // Delta is new minus old, so 80 to 65 reports -15; an unchanged percent shows nothing.
        if (vo.livePercent - lastPlayerPercent != 0) {
            playerDamageText.GetComponent<Damage>().setValue(vo.livePercent - lastPlayerPercent);
        }
        lastPlayerPercent = vo.livePercent;
    }

    public void invalidateEnemy(PlayerVO vo) {
        animateEnemyPercent(lastEnemyPercent, vo.livePercent);
        this.enemyName.text = vo.userName;
        if (vo.livePercent - lastEnemyPercent != 0) {
            enemyDamageText.GetComponent<Damage>().setValue(vo.livePercent - lastEnemyPercent);
        }
        lastEnemyPercent = vo.livePercent;
    }

    private void animatePlayerPercent(int percentFrom, int percentTo) {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", percentFrom,
            "to", percentTo,
            "time", 1f,
            "onupdatetarget", gameObject,
            "onupdate", "playerTweenOnUpdateCallBack",
            "easetype", iTween.EaseType.easeOutQuad
        ));
    }

    private void animateEnemyPercent(int percentFrom, int percentTo) {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", percentFrom,
            "to", percentTo,
            "time", 1f,
            "onupdatetarget", gameObject,
            "onupdate", "enemyTweenOnUpdateCallBack",
            "easetype", iTween.EaseType.easeOutQuad
        ));
    }

    /// <summary>
    /// iTween calls this by its name string in animateEnemyPercent, so renaming it silently stops
    /// the bar updates.
    /// </summary>
    private void enemyTweenOnUpdateCallBack(int value)
    {
        enemyPercent.text = value+"%";
        enemyPercentSlider.value = value;
    }

    /// <summary>
    /// Matched by name from animatePlayerPercent.
    /// </summary>
    private void playerTweenOnUpdateCallBack(int value)
    {
        playerPercent.text = value.ToString()+"%";
        playerPercentSlider.value = value;
    }

    public void invalidateTime(int time)
    {
        stepCount.text = time.ToString();
    }

    public void invalidateStepBy(bool isPlayer) {
        stepBy.text = (isPlayer ? "ваш ход" : stepByEnemyTitle) + ":";
        // Both the turn label and the count take the current side's color.
        stepBy.color = stepCount.color = (isPlayer ? playerTextColor : enemyTextColor);
    }
}
