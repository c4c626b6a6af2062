using UnityEngine;

namespace FENRIREX
{
    /// <summary>
    /// One row of a ListView, in 720-high layout units. A click on the cell selects it in its
    /// ListView.
    /// </summary>
    public class ListViewCell : MonoBehaviour
    {
        public float width;
        public float height;

        // NGUI message
        void OnClick()
        {
            Transform t = transform.parent;
            while (t != null)
            {
                ListView listView = t.GetComponent<ListView>();
                if (listView != null)
                {
                    listView.SelectCell(this);
                    return;
                }
                t = t.parent;
            }
        }

        #region Util

        public T FindChildWithName<T>(string childName) where T : UnityEngine.Component
        {
            return ViewController.FindChildWithName<T>(transform, childName);
        }

        #endregion
    }
}
