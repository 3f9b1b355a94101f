/*
 * Pages a vertical scroll view by snapping its content to cached stop positions, with previous and
 * next buttons. AddChildPosToCache must run after the content is filled: it builds the stops and
 * jumps to the first one. Dragging moves freely. When a drag ends or focus is lost, Update lerps
 * the content y to the nearest stop. While a snap is running, _moving blocks new drags and button
 * steps. ToCenterDone is a hook for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScrollView : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	[SerializeField] protected int _pageCnt = 3;
	[SerializeField] protected float _centerSpeed = 20;

	[SerializeField] private Button _lastBtn;
	[SerializeField] private Button _nextBtn;

	protected ScrollRect _scrollView;
	protected Transform _content;
	protected GridLayoutGroup _grid;

	protected List<float> _childrenPosList;
	protected float _targetPos = 0;
	protected int _curIndex = 0;
	protected bool _toCenter = false;
	protected bool _press = false;
	protected bool _moving = false;

	protected virtual void Awake()
	{
		_childrenPosList = new List<float>();

		_scrollView = GetComponent<ScrollRect>();
		_content = _scrollView.content;
		_grid = _content.GetComponent<GridLayoutGroup>();

		// Clamping and no inertia make the content stop where the finger lifts, and the snap
		// starts from there.
		_scrollView.movementType = ScrollRect.MovementType.Clamped;
		_scrollView.inertia = false;

		_press = false;
		_moving = false;
	}

	protected virtual void Start()
	{
		_lastBtn.onClick.AddListener(OnLastBtnClicked);
		_nextBtn.onClick.AddListener(OnNextBtnClicked);
	}

	protected virtual void Update()
	{
		if (_toCenter)
		{
			_moving = true;
			var pos = _content.localPosition;
			// The lerp factor is speed times deltaTime. Example: 20 × 0.016 = 0.32, so each frame
			// closes about a third of the remaining gap. A factor of 1 or more jumps straight to
			// the target.
			pos.y = Mathf.Lerp(_content.localPosition.y, _targetPos, _centerSpeed * Time.deltaTime);
			_content.localPosition = pos;
			// The snap ends within 0.01 of the target without setting the position exactly.
			if (Mathf.Abs(_content.localPosition.y - _targetPos) < 0.01f)
			{
				_toCenter = false;
				_moving = false;
				ToCenterDone();
			}
		}
	}

	/// <summary>
	/// Losing focus in the middle of a drag is treated like the end of the drag, so the content
	/// does not stay between stops.
	/// </summary>
	protected virtual void OnApplicationFocus(bool focus)
	{
		if (!focus && _press)
		{
			_press = false;
			_toCenter = true;
			_targetPos = FindClosestPos(_content.localPosition.y);
			SetBtnState();
		}
	}

	protected virtual void ToCenterDone()
	{

	}

	protected virtual void AddChildPosToCache()
	{
		_childrenPosList.Clear();
		//屏幕顶部位置
		var startPos = _scrollView.GetComponent<RectTransform>().rect.height * 0.5f;
		_childrenPosList.Add(startPos);

		//计算item位置
		for (var i = 0; i < _content.childCount - _pageCnt; i++)
		{
			startPos += _grid.cellSize.y + _grid.spacing.y;
			_childrenPosList.Add(startPos);
		}

		if (_childrenPosList.Count > 1)
		{
			// The view starts at the first stop, so only the next button is shown.
			_lastBtn.gameObject.SetActive(false);
			_nextBtn.gameObject.SetActive(true);
		}
		else
		{
			_lastBtn.gameObject.SetActive(false);
			_nextBtn.gameObject.SetActive(false);
		}

		Reset();
	}

	/// <summary>
	/// Jumps at once without animation and cancels any pending drag or snap.
	/// </summary>
	private void Reset()
	{
		_press = false;
		_moving = false;
		_toCenter = false;
		_curIndex = 0;
		_targetPos = _childrenPosList[0];
		var pos = _content.localPosition;
		pos.y = _targetPos;
		_content.localPosition = pos;
	}

	public virtual void OnBeginDrag(PointerEventData eventData)
	{
		// While a snap is running, the drag flags stay as they are.
		if (_moving) return;
		_toCenter = false;
		_press = true;
	}

	public virtual void OnEndDrag(PointerEventData eventData)
	{
		if (_moving) return;
		_toCenter = true;
		_targetPos = FindClosestPos(_content.localPosition.y);
		_press = false;
		SetBtnState();
	}

	/// <summary>
	/// A linear search that also sets _curIndex as a side effect. The strict comparison means a tie
	/// keeps the lower index. An empty list returns 0 and leaves _curIndex unchanged.
	/// </summary>
	protected virtual float FindClosestPos(float currentPos)
	{
		var closest = 0f;
		var distance = Mathf.Infinity;

		for (var i = 0; i < _childrenPosList.Count; i++)
		{
			var point = _childrenPosList[i];
			var curDistance = Mathf.Abs(point - currentPos);
			if (curDistance < distance)
			{
				_curIndex = i;
				distance = curDistance;
				closest = point;
			}
		}

		return closest;
	}

	protected void SetBtnState()
	{
		// With a single stop, the buttons are left as AddChildPosToCache set them.
		if (_childrenPosList.Count > 1)
		{
			if (_curIndex <= 0)
			{
				_lastBtn.gameObject.SetActive(false);
				_nextBtn.gameObject.SetActive(true);
			}
			else if (_curIndex >= _childrenPosList.Count - 1)
			{
				_nextBtn.gameObject.SetActive(false);
				_lastBtn.gameObject.SetActive(true);
			}
			else
			{
				_lastBtn.gameObject.SetActive(true);
				_nextBtn.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Steps one stop and updates the buttons directly instead of through SetBtnState.
	/// </summary>
	protected virtual void OnLastBtnClicked()
	{
		if (_moving) return;
		if (_curIndex <= 0) return;
		_curIndex--;
		_targetPos = _childrenPosList[_curIndex];

		if (!_nextBtn.gameObject.activeSelf)
		{
			_nextBtn.gameObject.SetActive(true);
		}

		if (_curIndex <= 0)
		{
			_lastBtn.gameObject.SetActive(false);
		}

		_toCenter = true;
	}

	protected virtual void OnNextBtnClicked()
	{
		if (_moving) return;
		if (_curIndex >= _childrenPosList.Count - 1) return;
		_curIndex++;
		_targetPos = _childrenPosList[_curIndex];

		if (!_lastBtn.gameObject.activeSelf)
		{
			_lastBtn.gameObject.SetActive(true);
		}

		if (_curIndex >= _childrenPosList.Count - 1)
		{
			_nextBtn.gameObject.SetActive(false);
		}

		_toCenter = true;
	}
}
