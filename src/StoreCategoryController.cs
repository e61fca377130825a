/*
 * Builds a grid of category filter buttons, shows or hides the panel that holds them from a
 * separate toggle button, and reports the chosen category id through _eventFilterSelected. Each
 * filter button carries its category object as Data, and the tap handler reads that object back to
 * get the id. The _isFilterShowing flag tracks whether the panel is shown, so the toggle knows
 * which way to switch.
 */
using System;
using UnityEngine;

/// <summary>
/// category filter panel show/hide and switch tab button handle group
/// </summary>
public class StoreCategoryController : MonoBehaviour 
{
    public UIPanelBase _filterPanel;
    public UIButton _filterButton;
    
    /// <summary>
    /// Called with the chosen category id on every filter tap; it is not null-checked before the
    /// call, so a listener must be attached before filters are tapped.
    /// </summary>
    public Action<String> _eventFilterSelected;
    
    private bool _isFilterShowing = false;

    public Transform _filterBaseAnchor;
    public GameObject _filterPrefab;
    
    // Use this for initialization
    void Start ()
    {
        // EZ GUI finds the handler by this method name string, so renaming OnFilterButtonTapped
        // silently breaks the toggle.
        _filterButton.scriptWithMethodToInvoke = this;
        _filterButton.methodToInvoke = "OnFilterButtonTapped";
    }
    
    public void CreateFilters(StoreCategoryData[] categoryDateList)
    {
        int length = categoryDateList.Length;
        
        for(int i=0;i<length;++i)
        {
            GameObject filter = GameObject.Instantiate(_filterPrefab) as GameObject;
            StoreFilterHandler filterhandler = filter.GetComponent<StoreFilterHandler>();
            filterhandler.SetInfo(categoryDateList[i]);   
            
            //set the location
            float spriteHeight = filterhandler._filterButton.height;
            float spriteWidth = filterhandler._filterButton.width;
            
            filter.transform.parent = _filterBaseAnchor;
            
            // Filters fill columns of six from the top down, e.g. i = 7 gives column 1, row 1, so
            // the button sits at (width, -height) relative to the anchor.
            int x = i/6;
            int y = i%6;
            filter.transform.localPosition = new Vector3((float)x*spriteWidth,-spriteHeight*y,-1);
            
             
            filterhandler._filterButton.AddInputDelegate(OnFilterButtonInput);
            // OnFilterButtonInput reads the category back from this Data through ptr.targetObj, so
            // the cast there depends on this assignment.
            filterhandler._filterButton.Data = categoryDateList[i];
        }
        
        // Leaves the panel dismissed and the flag false once the buttons are built.
        HideFilter();
    }
    
    public void OnFilterButtonInput(ref POINTER_INFO ptr)
    {
        // Taps are ignored while the plugin manager's open check returns true.
        if(PluginManager.Instance.IsTapJoyOpen())
            return;
        
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
            HideFilter();
            
            String categoryId = ((StoreCategoryData)((IEZDragDrop)ptr.targetObj).Data).CategoryId;
            _eventFilterSelected(categoryId);
            //log for store switch tab
            PluginManager.Instance.trackStoreFilter(categoryId);
        }
    }
    
    public void OnFilterButtonTapped()
    {
        if(PluginManager.Instance.IsTapJoyOpen())
            return;
        
        // During tutorial UI the toggle does nothing, so the panel cannot be opened then.
        if (TutorialManager.Instance.IsTutorialUI)
            return;

        SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
        if(_isFilterShowing)
        {
            HideFilter();
        }
        else
        {
            ShowFilter();
        }
    }
    
    public void HideFilter()
    {
        _isFilterShowing = false;
        _filterPanel.Dismiss();
    }
    
    public void ShowFilter()
    {
        _isFilterShowing = true; 
        _filterPanel.BringIn();
    }

    void OnDestroy()
    {
        _eventFilterSelected = null;
    }
}
