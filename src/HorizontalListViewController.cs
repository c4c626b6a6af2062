using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENRIREX;

/// <summary>
/// Base of the horizontal carousels: the subclass assigns listView before base.Start and is its
/// data source. ScrollToIndex moves the list so a row's left edge sits where the list's first row
/// sat at Start (plus PaddingOffset when asked); that row becomes selectedIndex.
/// </summary>
public abstract class HorizontalListViewController<T> : FENRIREX.ViewController where T : FENRIREX.ListViewCell
{
	private const float scrollDuration = 0.5f;

	public T cellPrefab;

	protected ListView listView;
	protected int selectedIndex = 0;

	private float listStartX;
	private bool isScrolling = false;
	private int scrollCount = 0;
	private Dictionary<int, ListViewCell> paddingCells = new Dictionary<int, ListViewCell>();

	protected T CellPrefab
	{
		get { return cellPrefab; }
	}

	// Extra x added to a scroll target when ScrollToIndex is asked to use it.
	protected float PaddingOffset { get; set; }

	/// <summary>
	/// True while the screen switches or the list scrolls, so subclasses do not change their
	/// selection while cells pass by.
	/// </summary>
	protected new bool IsTransitioning
	{
		get { return base.IsTransitioning || isScrolling; }
	}

	#region Virtual functions

	public virtual void Start()
	{
		listStartX = listView.transform.localPosition.x;
		listView.numberOfRowsForListView += NumberOfRowsForListView;
		listView.sizeForCell += SizeForCell;
		listView.cellForRowAtIndex += CellForRowAtIndex;
		listView.onCellSelected += OnCellSelected;
	}

	public virtual void Update()
	{

	}

	protected abstract int NumberOfRowsForListView(ListView listView);

	protected virtual Vector2 SizeForCell(ListView listView, int index)
	{
		return new Vector2(CellPrefab.width, CellPrefab.height);
	}

	protected abstract ListViewCell CellForRowAtIndex(ListView listView, int index);

	// What selecting a cell does is up to the subclass.
	protected virtual void OnCellSelected(ListView listView, ListViewCell cell)
	{

	}

	#endregion

	#region Scrolling

	protected Coroutine ScrollToIndex(int index, bool animated = true, bool usePaddingOffset = false)
	{
		return ScrollToIndex(index, animated ? scrollDuration : 0f, usePaddingOffset, null);
	}

	/// <summary>
	/// The index is clamped to the rows there are (callers pass -1 for "the start"). A newer
	/// scroll stops an older one.
	/// </summary>
	protected Coroutine ScrollToIndex(int index, float duration, bool usePaddingOffset, System.Action onFinished = null)
	{
		int rows = NumberOfRowsForListView(listView);
		index = Mathf.Max(0, Mathf.Min(index, rows - 1));

		float rowStart = 0f;
		for (int i = 0; i < index; i++)
		{
			rowStart += SizeForCell(listView, i).x;
		}

		float target = listStartX - rowStart + (usePaddingOffset ? PaddingOffset : 0f);
		scrollCount++;
		return StartCoroutine(Scroll(scrollCount, index, target, duration, onFinished));
	}

	private IEnumerator Scroll(int scroll, int index, float target, float duration, System.Action onFinished)
	{
		isScrolling = true;
		float from = listView.transform.localPosition.x;
		float time = 0f;
		while (time < duration)
		{
			SetListX(Mathf.SmoothStep(from, target, time / duration));
			time += Time.deltaTime;
			yield return 0;

			if (scroll != scrollCount)
			{
				yield break;
			}
		}

		SetListX(target);
		selectedIndex = index;
		isScrolling = false;

		if (onFinished != null)
		{
			onFinished();
		}
	}

	private void SetListX(float x)
	{
		Vector3 position = listView.transform.localPosition;
		listView.transform.localPosition = new Vector3(x, position.y, position.z);
	}

	#endregion

	/// <summary>
	/// A blank cell of the given width (and the prefab's height) that only fills space and drags
	/// the list; one is kept per row index and reused.
	/// </summary>
	protected ListViewCell CreatePaddingCell(int index, float width)
	{
		ListViewCell cell;
		if (!paddingCells.TryGetValue(index, out cell) || cell == null)
		{
			GameObject paddingCell = new GameObject("Padding cell");
			paddingCell.transform.parent = listView.transform;
			paddingCell.transform.localPosition = Vector3.zero;
			paddingCell.transform.localScale = Vector3.one;
			paddingCell.layer = gameObject.layer;
			paddingCell.AddComponent<BoxCollider>();
			paddingCell.AddComponent<UIWidget>();
			Rigidbody body = paddingCell.AddComponent<Rigidbody>();
			body.isKinematic = true;
			body.useGravity = false;
			paddingCell.AddComponent<UIDragScrollView>().scrollView = GetComponent<UIScrollView>();
			cell = paddingCell.AddComponent<ListViewCell>();
			paddingCells[index] = cell;
		}

		BoxCollider boxCollider = cell.GetComponent<BoxCollider>();
		boxCollider.size = new Vector3(width, CellPrefab.height, 1f);
		boxCollider.center = new Vector3(width / 2f, CellPrefab.height * 0.5f, 0f);
		UIWidget widget = cell.GetComponent<UIWidget>();
		widget.pivot = UIWidget.Pivot.TopLeft;
		widget.width = (int)width;
		widget.height = (int)CellPrefab.height;
		widget.autoResizeBoxCollider = true;
		cell.width = width;
		cell.height = CellPrefab.height;
		return cell;
	}
}
