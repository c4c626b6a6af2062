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
            return FindChildWithName<T>(transform, childName);
        }

        // Depth-first, as ViewController.FindChildWithName.
        T FindChildWithName<T>(Transform parent, string childName) where T : UnityEngine.Component
        {
            foreach (Transform child in parent)
            {
                if (child.name == childName)
                {
                    T t = child.GetComponent<T>();
                    if (t != null)
                    {
                        return t;
                    }
                }
                else
                {
                    T t = FindChildWithName<T>(child, childName);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
