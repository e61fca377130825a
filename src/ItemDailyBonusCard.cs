/*
 * One reward card in the daily bonus list. FillData stores the reward and the today, streak-mark
 * and last-day flags. SetupItem then rebuilds the amount, day label, mark, icon and highlight from
 * them.
 */
using UnityEngine;

public class ItemDailyBonusCard : MonoBehaviour 
{
    public SpriteText _amount;
    public SpriteText _dayText;
    public PackedSprite _highLight;
    public PackedSprite _comboMark;
    public Transform    _iconAnchor;
    /// <summary>
    /// Color tags prefixed into the day text: tag two colors the day number or the today label, and
    /// tag one the surrounding text.
    /// </summary>
    public string _textColorTagOne;
    public string _textColorTagTwo;

    private DailyBonusData _data;
    private int _day;
    private bool _isToDay;
    private bool _isDailyBonusCombo;
    private bool _isLastDay;

    private GameObject _itemIcon;
    
    //=====PUBLIC METHODS=========================================================================

    public void FillData(DailyBonusData data, int day, bool isToDay, bool isDailyBonusCombo, bool isLastDay)
    {
        _data = data;
        _day = day;
        _isToDay = isToDay;
        _isDailyBonusCombo = isDailyBonusCombo;
        _isLastDay = isLastDay;

        SetupItem();
    }

    public void FreeData()
    {

    }

    //=====PRIVATE METHODS=========================================================================

    void Update()
    {
        // While this is today's card, each frame passes the highlight's current color back through
        // SetColor, alongside the animation started in RefreshHighlight.
        if (_isToDay == true)
        {
            _highLight.SetColor(_highLight.color);
        }
    }

    void SetupItem()
    {
        _amount.Text = "x"+_data._amount.ToString();

        if (_isToDay == true)
        {
            _dayText.Text = _textColorTagTwo + LanguageTextManager.GetString("IDS_TODAY");
        }
        else if (_isLastDay == true)
        {
            // The last-day card prints its day minus one inside the more-days text, so day 7
            // prints 6.
            string day = _textColorTagTwo + ((int)(this._day-1)).ToString() + _textColorTagOne;
            _dayText.Text = _textColorTagOne + string.Format(LanguageTextManager.GetString("IDS_DAILY_DAY_MORE"),day);
        }
        else
        {
            // The number is wrapped in tag two and followed by tag one, so the text after it
            // returns to the base color.
            string day = _textColorTagTwo + _day.ToString() + _textColorTagOne;
            _dayText.Text = _textColorTagOne + string.Format(LanguageTextManager.GetString("IDS_DAILY_DAY"),day);
        }
        if (_isDailyBonusCombo == true)
        {
            _comboMark.Hide(false);
        }
        else
        {
           _comboMark.Hide(true);
        }

        // A card may be filled more than once, so the previous icon is destroyed before another is
        // made.
        if (_itemIcon != null)
        {
            Destroy(_itemIcon);
        }
        if (_data._thumPrefab != null)
        {
            var go = Instantiate(_data._thumPrefab) as GameObject;
            go.transform.parent = _iconAnchor;
            go.transform.localPosition = new Vector3(0, 0, -1);
            _itemIcon = go;
        }

        RefreshHighlight();
    }

    public void RefreshHighlight()
    {
        // highlight
        _highLight.Hide(!_isToDay);
        if (_isToDay == true)
        {
            _highLight.gameObject.GetComponent<Animation>().Play();
        }
        else
        {
            _highLight.gameObject.GetComponent<Animation>().Stop();
        }
    }
}
