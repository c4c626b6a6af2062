using System;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

/// <summary>
/// Grid of the parts the user owns, one PartElement each; tapping a cell toggles it in the
/// selection. With a slot filter it lists that slot's parts for the assembly; without one it lists
/// the parts no robot wears, which are the ones that can be sold or scrapped.
/// </summary>
public class OwnedPartsViewController : ViewController
{
    public PartElement partElementPrefab;
    public PartElement.CellType cellType = PartElement.CellType.NutsAndBolts;
    public GarageFilter filter = GarageFilter.None;
    public int columns = 4;
    public float cellWidth = 160f;
    public float cellHeight = 160f;

    public event Action OmSelectionUpdate;

    private List<PartElement> cells = new List<PartElement>();
    private List<RobotPart> parts = new List<RobotPart>();
    private List<RobotPart> selectedParts = new List<RobotPart>();
    private AssetReferenceCounterUtil assetReferenceCounter = new AssetReferenceCounterUtil();

    /// <summary>
    /// A copy, so a caller holding it keeps the parts it read when the selection changes.
    /// </summary>
    public List<RobotPart> SelectedParts
    {
        get { return new List<RobotPart>(selectedParts); }
    }

    public void ReloadList()
    {
        ClearList();

        User user = Singleton<GameParameters>.Instance.User;
        GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;

        foreach (RobotPart part in user.RobotParts)
        {
            RobotPartInfoDTO info = gameInfo.GetRobotPartInfoDTOById(part.RobotPartInfoID);
            if (info == null)
            {
                continue;
            }

            if (filter == GarageFilter.None)
            {
                if (user.RobotConfigurations.Exists(c => c.Parts.Contains(part)))
                {
                    continue;
                }
            }
            else if (AssemblyTutorialViewController.GetGarageFilterForType(info.Type) != filter)
            {
                continue;
            }

            parts.Add(part);
            cells.Add(CreateCell(part, info, cells.Count));
        }
    }

    public void ClearList()
    {
        foreach (PartElement cell in cells)
        {
            cell.OnClickEvent -= OnPartClicked;
            Destroy(cell.gameObject);
        }

        cells.Clear();
        parts.Clear();
        selectedParts.Clear();
        assetReferenceCounter.ReleaseAllCountedAssetReference();
    }

    private PartElement CreateCell(RobotPart part, RobotPartInfoDTO info, int index)
    {
        PartElement cell = Instantiate(partElementPrefab) as PartElement;
        cell.name = index.ToString();
        cell.transform.parent = transform;
        cell.transform.localScale = Vector3.one;
        cell.transform.localPosition = new Vector3((index % columns) * cellWidth, -(index / columns) * cellHeight, 0f);
        cell.gameObject.SetActive(true);

        cell.Index = index;
        cell.ElementType = cellType;
        cell.PartType = info.Type;
        cell.PartTitle = info.Name.ToUpper();
        cell.EvolutionGrade = part.Level.ToString();
        // Sale and repair value alike: resale value scales with level.
        cell.PartValue = info.ResellValue * part.Level;
        // A spare is a second copy of a part kind the user already has.
        cell.IsSpare = Singleton<GameParameters>.Instance.User.RobotParts.Exists(p => p != part && p.RobotPartInfoID == part.RobotPartInfoID);
        cell.IsSelected = false;
        cell.OnClickEvent += OnPartClicked;

        cell.SetState(true, false);
        cell.LoadIcon(info.AssetIdentifier + "_" + info.Type + "_icon", assetReferenceCounter);

        return cell;
    }

    private void OnPartClicked(PartElement cell)
    {
        AudioController.Play("Btn_Down");

        RobotPart part = parts[cell.Index];
        if (cell.IsSelected)
        {
            selectedParts.Add(part);
        }
        else
        {
            selectedParts.Remove(part);
        }

        if (OmSelectionUpdate != null)
        {
            OmSelectionUpdate();
        }
    }
}
