/*
 * Shows a double-coin badge with its chain sprites and a countdown while the game's coin buff is
 * active, refreshing the time text once a second from a coroutine started in Start.
 */
using UnityEngine;
using System.Collections;

public class DoubleCoinBuffController : MonoBehaviour {

    public SpriteBase _doubleCoinBuffBG;
    public SpriteBase[] _chainsBG;
    public SpriteText _doubleCoinBuffText;
    public SpriteText _doubleCoinBuffCountDownText;

    void Start()
    {
        StartCoroutine(UpdateCountDown());
        _doubleCoinBuffText.Text = LanguageTextManager.GetString("IDS_BONUS_DOUBLE_COINS");
    }

	void Update(){
		
	}

    private IEnumerator UpdateCountDown(){
        while(true){
            if (GameManager.Instance.IsCoinBuffOn){
                _doubleCoinBuffBG.Hide(false);
                _doubleCoinBuffText.Hide(false);
                _doubleCoinBuffCountDownText.Hide(false);
                _doubleCoinBuffCountDownText.Text = GameManager.Instance.GetDoubleCoinBuffTimeStr();
                foreach (SpriteBase sprite in _chainsBG){
                    sprite.Hide(false);
                }
            }else{
                _doubleCoinBuffBG.Hide(true);
                _doubleCoinBuffText.Hide(true);
                _doubleCoinBuffCountDownText.Hide(true);
                foreach (SpriteBase sprite in _chainsBG)
                {
                    sprite.Hide(true);
                }
                // Ending here stops the coroutine for good, since Start launches it only once: if
                // the buff turns on again later, nothing shows it unless UpdateCountDown is
                // started again.
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
