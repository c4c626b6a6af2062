/*
 * Drives one selectable part cell in a list. Each property setter stores its value and then
 * rewrites the matching child widgets, which it finds by name plus elementPostfix, so fields and
 * visuals stay in step. The cell's visual content is a prefab that SetState creates the first time
 * the cell becomes active. Start and SetState then call SetValues, which pushes every cached field
 * back through its setter so that widgets created late still show current data. Icons are
 * requested through LoadIcon and kept as a pending name until the content exists and the object is
 * active. A delayed coroutine then loads them and drops any result that a newer request has
 * replaced.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PartElement : MonoBehaviour
{
    /// <summary>
    /// Chooses which pair of yellow icons ElementType and IsSelected show, nuts-and-bolts or
    /// repair-value; the other pair is hidden.
    /// </summary>
    public enum CellType
    {
        NutsAndBolts,
        RepairValue
    }
    
    /// <summary>
    /// Prefab that is cloned under this object the first time SetState activates the cell. If it is
    /// null, no content is ever created, and LoadIcon and SetValues never start an icon load.
    /// </summary>
    public GameObject contentForAwake;
    /// <summary>
    /// Suffix added to every child name this cell looks up, e.g. "tex_preview_" plus "part_0" gives
    /// "tex_preview_part_0".
    /// </summary>
    public string elementPostfix = "part_0";
    /// <summary>
    /// Default texts that SetValues writes to the labels until real values are assigned.
    /// </summary>
    private string partType = "PART TYPE";
    private string partTitle = "PART TITLE";
    private string evolutionGrade = "1";
    
    /// <summary>
    /// Starts with an empty handler, so OnClick can raise it even with no subscribers.
    /// </summary>
    public event Action<PartElement> OnClickEvent = delegate { };
    
    /// <summary>
    /// Clone of contentForAwake. Icon loads in SetValues and LoadIcon start only once it exists.
    /// </summary>
    private GameObject instantiatedObject;
    private bool isSelected;
    private Texture icon;
    private int partValue;
    private bool isSpare;
    private int index;
    private CellType elementType;
    /// <summary>
    /// Name of an icon still waiting to load; empty means nothing is pending. It is cleared only
    /// when the load for that same name completes.
    /// </summary>
    private string iconToLoad = String.Empty;
    /// <summary>
    /// Counter given to LoadIcon and reused when SetValues starts a deferred load.
    /// </summary>
    private AssetReferenceCounterUtil assetReferenceCounter;
    
    public bool Enabled
    {
        // Reports the object's own active flag, not whether a parent hides it.
        get { return this.gameObject.activeSelf; }
        set { this.gameObject.SetActive(value); }
    }
    
    public bool IsSelected
    {
        set
        {
            // Every widget below is optional, and a missing child is skipped. Plain pairs toggle
            // in opposite directions so that one variant of each shows, while the spare and
            // cell-type widgets also depend on isSpare and elementType.
            isSelected = value;
            
            UISprite imgPartsOwnNotSelectedBgElement = FindChildWithName<UISprite>("img_parts_own_not_selected_bg_" + this.elementPostfix);
            if (imgPartsOwnNotSelectedBgElement != null)
            {
                imgPartsOwnNotSelectedBgElement.gameObject.SetActive(!isSelected);
            }
            
            UISprite imgPartsOwnSelectedBgElement = FindChildWithName<UISprite>("img_parts_own_selected_bg_" + this.elementPostfix);
            if (imgPartsOwnSelectedBgElement != null)
            {
                imgPartsOwnSelectedBgElement.gameObject.SetActive(isSelected);
            }
            
            UIWidget notSelectedBgElement = FindChildWithName<UISprite>("not_selected_" + this.elementPostfix);
            if (notSelectedBgElement != null)
            {
                notSelectedBgElement.gameObject.SetActive(!isSelected);
            }
            
            UIWidget selectedBgElement = FindChildWithName<UISprite>("selected_" + this.elementPostfix);
            if (selectedBgElement != null)
            {
                selectedBgElement.gameObject.SetActive(isSelected);
            }
            
            UILabel repairValueSmallElement = FindChildWithName<UILabel>("lbl_repair_value_small_" + this.elementPostfix);
            if (repairValueSmallElement != null)
            {
                repairValueSmallElement.gameObject.SetActive(!isSelected);
            }
            
            UILabel repairValueLargeElement = FindChildWithName<UILabel>("lbl_repair_value_large_" + this.elementPostfix);
            if (repairValueLargeElement != null)
            {
                repairValueLargeElement.gameObject.SetActive(isSelected);
            }
            
            UISprite imgEvolvedIconOrangeSmallElement = FindChildWithName<UISprite>("img_evolved_icon_orange_small_" + this.elementPostfix);
            if (imgEvolvedIconOrangeSmallElement != null)
            {
                imgEvolvedIconOrangeSmallElement.gameObject.SetActive(!isSelected);
            }
            
            UISprite imgEvolvedIconWhiteSmallElement = FindChildWithName<UISprite>("img_evolved_icon_white_small_" + this.elementPostfix);
            if (imgEvolvedIconWhiteSmallElement != null)
            {
                imgEvolvedIconWhiteSmallElement.gameObject.SetActive(isSelected);
            }
            
            UISprite imgSparePartNotSelectedBgElement = FindChildWithName<UISprite>("img_spare_part_not_selected_" + this.elementPostfix);
            if (imgSparePartNotSelectedBgElement != null)
            {
                imgSparePartNotSelectedBgElement.gameObject.SetActive(isSpare && !isSelected);
            }
            
            UISprite imgSparePartSelectedBgElement = FindChildWithName<UISprite>("img_spare_part_selected_" + this.elementPostfix);
            if (imgSparePartSelectedBgElement != null)
            {
                imgSparePartSelectedBgElement.gameObject.SetActive(isSpare && isSelected);
            }
            
            UITexture texturePreviewElement = FindChildWithName<UITexture>("tex_preview_" + this.elementPostfix);
            if (texturePreviewElement != null)
            {
                // The preview is tinted black while selected and left untinted (white) otherwise.
                if (isSelected)
                {
                    texturePreviewElement.color = Color.black;
                }
                else
                {
                    texturePreviewElement.color = Color.white;
                }
            }
            
            UISprite imgNutsAndBoltsIconYellowSmallElement = FindChildWithName<UISprite>("img_nuts_and_bolts_icon_yellow_small_" + this.elementPostfix);
            if (imgNutsAndBoltsIconYellowSmallElement != null)
            {
                imgNutsAndBoltsIconYellowSmallElement.gameObject.SetActive(!isSelected && elementType == CellType.NutsAndBolts);
            }
            
            UISprite imgNutsAndBoltsIconYellowElement = FindChildWithName<UISprite>("img_nuts_and_bolts_icon_yellow_" + this.elementPostfix);
            if (imgNutsAndBoltsIconYellowElement != null)
            {
                imgNutsAndBoltsIconYellowElement.gameObject.SetActive(isSelected && elementType == CellType.NutsAndBolts);
            }
            
            UISprite imgRepairValueIconYellowSmallElement = FindChildWithName<UISprite>("img_repair_value_icon_yellow_small_" + this.elementPostfix);
            if (imgRepairValueIconYellowSmallElement != null)
            {
                imgRepairValueIconYellowSmallElement.gameObject.SetActive(!isSelected && elementType == CellType.RepairValue);
            }
            
            UISprite imgRepairValueIconYellowElement = FindChildWithName<UISprite>("img_repair_value_icon_yellow_" + this.elementPostfix);
            if (imgRepairValueIconYellowElement != null)
            {
                imgRepairValueIconYellowElement.gameObject.SetActive(isSelected && elementType == CellType.RepairValue);
            }
        }
        
        get { return isSelected; }
    }
    
    public string PartType
    {
        get { return partType; }
        set
        {
            // The raw keys "arm_left" and "arm_right" become display text, and other values are
            // stored as given. Because the getter returns the display text, SetValues reassigning
            // it hits the default branch and keeps "LEFT ARM" unchanged.
            switch (value)
            {
            case "arm_left":
                partType = "LEFT ARM";
                break;
                
            case "arm_right":
                partType = "RIGHT ARM";
                break;
                
            default:
                partType = value;
                break;
            }
            
            UILabel typeElement = FindChildWithName<UILabel>("lbl_parts_own_type_" + this.elementPostfix);
            if (typeElement != null)
            {
                typeElement.text = partType;
            }
        }
    }

    public string PartTitle
    {
        get { return partTitle; }
        set
        {
            partTitle = value;
            
            UILabel titleElement = FindChildWithName<UILabel>("lbl_parts_own_title_" + this.elementPostfix);
            if (titleElement != null)
            {
                titleElement.text = partTitle;
            }
        }
    }

    public string EvolutionGrade
    {
        get { return evolutionGrade; }
        set
        {
            evolutionGrade = value;
            
            UILabel evolvedLabelElement = FindChildWithName<UILabel>("lbl_evolved_label_" + this.elementPostfix);
            if (evolvedLabelElement != null)
            {
                evolvedLabelElement.text = evolutionGrade;
            }
        }
    }

    public Texture Icon
    {
        get { return icon; }
        set
        {
            icon = value;
            
            UITexture texturePreviewElement = FindChildWithName<UITexture>("tex_preview_" + elementPostfix);
            if (texturePreviewElement != null)
            {
                texturePreviewElement.mainTexture = icon;
            }
        }
    }

    public int PartValue
    {
        get { return partValue; }
        set
        {
            // The small and large labels both get the same number; IsSelected decides which one is
            // visible.
            partValue = value;
            
            UILabel repairValueSmallLabelElement = FindChildWithName<UILabel>("lbl_repair_value_small_" + this.elementPostfix);
            if (repairValueSmallLabelElement != null)
            {
                repairValueSmallLabelElement.text = partValue.ToString();
            }
            
            UILabel repairValueLargeLabelElement = FindChildWithName<UILabel>("lbl_repair_value_large_" + this.elementPostfix);
            if (repairValueLargeLabelElement != null)
            {
                repairValueLargeLabelElement.text = partValue.ToString();
            }
        }
    }
    
    public bool IsSpare
    {
        get { return isSpare; }
        set
        {
            // Repeats the spare-widget rules from IsSelected using the stored selection, so
            // setting IsSpare before or after IsSelected gives the same result.
            isSpare = value;
            
            UISprite imgSparePartNotSelectedBgElement = FindChildWithName<UISprite>("img_spare_part_not_selected_" + this.elementPostfix);
            if (imgSparePartNotSelectedBgElement != null)
            {
                imgSparePartNotSelectedBgElement.gameObject.SetActive(isSpare && !isSelected);
            }
            
            UISprite imgSparePartSelectedBgElement = FindChildWithName<UISprite>("img_spare_part_selected_" + this.elementPostfix);
            if (imgSparePartSelectedBgElement != null)
            {
                imgSparePartSelectedBgElement.gameObject.SetActive(isSpare && isSelected);
            }
        }
    }

    public int Index
    {
        get { return index; }
        set { index = value; }
    }

    public CellType ElementType
    {
        get { return elementType; }
        set
        {
            // Applies the same icon rules as IsSelected, using the stored selection.
            elementType = value;
            
            UISprite imgNutsAndBoltsIconYellowSmallElement = FindChildWithName<UISprite>("img_nuts_and_bolts_icon_yellow_small_" + this.elementPostfix);
            if (imgNutsAndBoltsIconYellowSmallElement != null)
            {
                imgNutsAndBoltsIconYellowSmallElement.gameObject.SetActive(!isSelected && elementType == CellType.NutsAndBolts);
            }
            
            UISprite imgNutsAndBoltsIconYellowElement = FindChildWithName<UISprite>("img_nuts_and_bolts_icon_yellow_" + this.elementPostfix);
            if (imgNutsAndBoltsIconYellowElement != null)
            {
                imgNutsAndBoltsIconYellowElement.gameObject.SetActive(isSelected && elementType == CellType.NutsAndBolts);
            }
            
            UISprite imgRepairValueIconYellowSmallElement = FindChildWithName<UISprite>("img_repair_value_icon_yellow_small_" + this.elementPostfix);
            if (imgRepairValueIconYellowSmallElement != null)
            {
                imgRepairValueIconYellowSmallElement.gameObject.SetActive(!isSelected && elementType == CellType.RepairValue);
            }
            
            UISprite imgRepairValueIconYellowElement = FindChildWithName<UISprite>("img_repair_value_icon_yellow_" + this.elementPostfix);
            if (imgRepairValueIconYellowElement != null)
            {
                imgRepairValueIconYellowElement.gameObject.SetActive(isSelected && elementType == CellType.RepairValue);
            }
        }
    }
    
    /// <summary>
    /// Acts only when state is true; false leaves content and widgets as they are. Values are
    /// reapplied on a change from false to true or when the content was just created, so
    /// SetState(true, true) with content already present does nothing.
    /// </summary>
    public void SetState(bool state, bool oldState)
    {
        if (state)
        {
            bool isInstantiatingObject = false;
            
            if (instantiatedObject == null && contentForAwake != null)
            {
                instantiatedObject = UnityEngine.Object.Instantiate(contentForAwake) as GameObject;
                // The clone is placed at the cell's local origin with unit scale, whatever
                // transform the prefab was saved with.
                instantiatedObject.transform.parent = transform;
                instantiatedObject.transform.localPosition = Vector3.zero;
                instantiatedObject.transform.localScale = Vector3.one;

                isInstantiatingObject = true;
            }
            
            if (oldState == false || isInstantiatingObject)
            {
                SetValues();
            }
        }
    }
    
    void Start()
    {
        // Applies values once on the first frame, which covers cells that never pass through
        // SetState.
        SetValues();
    }
    
    void SetValues()
    {
        // Each field is assigned to its own property so that the setters refresh the widgets. The
        // spare and type setters read isSelected, which is already stored, so their order does not
        // change the result.
        IsSelected = isSelected;
        PartType = partType;
        PartTitle = partTitle;
        PartValue = partValue;
        EvolutionGrade = evolutionGrade;
        IsSpare = isSpare;
        ElementType = elementType;
        
        if (instantiatedObject != null && String.IsNullOrEmpty(iconToLoad) == false && assetReferenceCounter != null)
        {
            // Cancels any earlier delayed load so that only the newest pending icon is requested.
            StopAllCoroutines();
            StartCoroutine(LoadIconRoutine(iconToLoad, assetReferenceCounter));
        }
    }
    
    public void OnClick()
    {
        // Selection flips before the handlers run, so they see the new IsSelected value.
        IsSelected = !IsSelected;
    
        if ((this.OnClickEvent != null))
        {
            this.OnClickEvent(this);
        }
    }
    
    protected T FindChildWithName<T>(string childName) where T : MonoBehaviour
    {
        return this.FindChildWithName<T>(transform, childName);
    }
    
    /// <summary>
    /// Depth-first search: each child is tested and then its subtree is searched before the next
    /// sibling. The first name match ends the search even if that child has no T component, in
    /// which case null is returned.
    /// </summary>
    private T FindChildWithName<T>(Transform parent, String childName) where T : MonoBehaviour
    {
        foreach (Transform child in parent)
        {
            if (child.name == childName)
            {
                return child.GetComponent<T>();
            }
            
            T recursiveTest = FindChildWithName<T>(child, childName);
            if (recursiveTest != null)
            {
                return recursiveTest;
            }
        }

        return default(T);
    }
    
    public void LoadIcon(string icon, AssetReferenceCounterUtil assetReferenceCounter)
    {
        // The request is recorded first so that a later SetValues can start it. Without content,
        // or while the object is inactive in the hierarchy, no coroutine starts here because Unity
        // cannot run coroutines on an inactive object, and the name stays pending.
        iconToLoad = icon;
        this.assetReferenceCounter = assetReferenceCounter;

        if (instantiatedObject != null)
        {
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(LoadIconRoutine(icon, assetReferenceCounter));
            }
        }
    }
    
    IEnumerator LoadIconRoutine(string icon, AssetReferenceCounterUtil assetReferenceCounter)
    {
        // Short delay before the request; a LoadIcon or SetValues call during this window stops
        // the routine through StopAllCoroutines.
        yield return new WaitForSeconds(0.1f);

        // Loads from the "Icons/" folder. The callback uses this call's icon and counter
        // parameters, not the fields.
        Singleton<AssetBundles>.Instance.LoadAsset(icon, "Icons/", true, delegate(UnityEngine.Object asset)
        {
            // The reference is counted before the staleness check, so replaced loads are counted
            // too.
            assetReferenceCounter.IncreaseReference(icon, 1);
            // A load that LoadIcon has since replaced neither shows its icon nor drops the newer
            // request.
            if (icon != iconToLoad)
            {
                return;
            }
            Icon = asset as Texture;
            // Clearing the pending name stops a later SetValues from loading the same icon again.
            iconToLoad = String.Empty;
        });
    }
}
