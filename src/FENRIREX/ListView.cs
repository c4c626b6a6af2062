using System.Collections.Generic;
using UnityEngine;

namespace FENRIREX
{
    /// <summary>
    /// A data-source driven list: UpdateList asks for the number of rows, each row's size and cell,
    /// and lays the cells out one after another under this transform (cellOffset added to each).
    /// Cells made from a prefab are kept for reuse by DequeueOrCreateListViewCell; a cell's name is
    /// left to the data source.
    /// </summary>
    public class ListView : MonoBehaviour
    {
        public delegate int NumberOfRowsForListViewDelegate(ListView listView);
        public delegate Vector2 SizeForCellDelegate(ListView listView, int index);
        public delegate ListViewCell CellForRowAtIndexDelegate(ListView listView, int index);
        public delegate void OnCellSelectedDelegate(ListView listView, ListViewCell cell);

        public event NumberOfRowsForListViewDelegate numberOfRowsForListView;
        public event SizeForCellDelegate sizeForCell;
        public event CellForRowAtIndexDelegate cellForRowAtIndex;
        public event OnCellSelectedDelegate onCellSelected;

        public enum Direction { Horizontal, Vertical, }

        public Direction direction = Direction.Horizontal;
        public Vector2 cellOffset = Vector2.zero;

        private List<ListViewCell> reusableCells = new List<ListViewCell>();
        private Dictionary<ListViewCell, ListViewCell> prefabOfCell = new Dictionary<ListViewCell, ListViewCell>();

        /// <summary>
        /// Every cell under the list is hidden first; the cells the data source returns are shown
        /// again at their row's place, the others stay hidden (and reusable when made from a
        /// prefab).
        /// </summary>
        public void UpdateList()
        {
            foreach (Transform child in transform)
            {
                ListViewCell cell = child.GetComponent<ListViewCell>();
                if (cell == null)
                {
                    continue;
                }

                child.gameObject.SetActive(false);
                if (prefabOfCell.ContainsKey(cell) && !reusableCells.Contains(cell))
                {
                    reusableCells.Add(cell);
                }
            }

            if (numberOfRowsForListView == null || cellForRowAtIndex == null)
            {
                return;
            }

            int rows = numberOfRowsForListView(this);
            float position = 0f;
            for (int i = 0; i < rows; i++)
            {
                Vector2 size = sizeForCell != null ? sizeForCell(this, i) : Vector2.zero;
                ListViewCell cell = cellForRowAtIndex(this, i);
                reusableCells.Remove(cell);
                cell.transform.parent = transform;

                if (direction == Direction.Horizontal)
                {
                    cell.transform.localPosition = new Vector3(position + cellOffset.x, cellOffset.y, 0f);
                    position += size.x;
                }
                else
                {
                    cell.transform.localPosition = new Vector3(cellOffset.x, cellOffset.y - position, 0f);
                    position += size.y;
                }

                cell.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A hidden cell made from the same prefab, else a new instance of it under this list.
        /// </summary>
        public ListViewCell DequeueOrCreateListViewCell(ListViewCell prefab)
        {
            ListViewCell cell = reusableCells.Find(c => c != null && prefabOfCell[c] == prefab);
            if (cell != null)
            {
                reusableCells.Remove(cell);
                return cell;
            }

            GameObject instance = Instantiate(prefab.gameObject) as GameObject;
            instance.transform.parent = transform;
            instance.transform.localScale = Vector3.one;
            cell = instance.GetComponent<ListViewCell>();
            prefabOfCell[cell] = prefab;
            return cell;
        }

        // Called by a cell that was clicked.
        internal void SelectCell(ListViewCell cell)
        {
            if (onCellSelected != null)
            {
                onCellSelected(this, cell);
            }
        }
    }
}
