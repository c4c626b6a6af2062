// Stand-in for NGUI's controls: UICamera, UIInput, UIProgressBar, UIScrollView, UIDragScrollView (values kept, no event system).
using UnityEngine;

public class UICamera : MonoBehaviour
{
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIProgressBar : MonoBehaviour
{
    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
