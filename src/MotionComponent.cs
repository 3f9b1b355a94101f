/*
 * Lets a scene object run named animation steps and passes pointer input on to optional callbacks.
 * GoAnimation finds every StepContanier whose StepKey matches and turns it into a hashtable. Based
 * on the table's Type entry, it adds a new move, scale, rotate, state or display animation
 * component to the object and starts it with that table. OnRelease resets every
 * BaseAnimationComponent on the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityFramework;

public class MotionComponent : MonoBehaviour, IMotionComponent
{
	public List<StepContanier> StepContainerLists;
	public string MotionComponentName;

	protected Callback<Vector2> _clickCallback;
	public Callback<Vector2> ClickCallback
	{
		set { _clickCallback = value; }
	}

	protected Callback<Vector2> _pressCallback;
	public Callback<Vector2> PressCallback
	{
		set { _pressCallback = value; }
	}

	protected Callback<Vector2> _upCallback;
	public Callback<Vector2> UpCallback
	{
		set { _upCallback = value; }
	}

	/// <summary>
	/// 组件释放重设状态
	/// </summary>
	public void OnRelease()
	{
		var animations = GetComponents<BaseAnimationComponent>();
		foreach (var animation in animations)
		{
			animation.OnRelease();
		}
	}

	/// <summary>
	/// Always returns true after invoking the click callback, if one is set; subclasses can
	/// override this to decide otherwise.
	/// </summary>
	public virtual bool OnClick(Vector2 clickPos)
	{
		if (_clickCallback != null)
		{
			_clickCallback(clickPos);
		}
		return true;
	}

	public virtual void OnPress(Vector2 clickPos)
	{
		if (_pressCallback != null)
		{
			_pressCallback(clickPos);
		}
	}

	public virtual void OnUp(Vector2 clickPos)
	{
		if (_upCallback != null)
		{
			_upCallback(clickPos);
		}
	}

	/// <summary>
	/// Every matching container starts its own newly added component, so one key can run several
	/// animations at once, and repeated calls keep adding components.
	/// </summary>
	public virtual List<BaseAnimationComponent> GoAnimation(string stepkey, Callback callback = null)
	{
		List<BaseAnimationComponent> result = new List<BaseAnimationComponent>();
		// Comparing this against null uses Unity's destroyed-object check, so a destroyed
		// component returns null instead of throwing.
		if (this != null && gameObject != null)
		{
			for (int i = 0; i < StepContainerLists.Count; i++)
			{
				if (StepContainerLists[i].StepKey.Equals(stepkey))
				{
					var hash = StepContainerLists[i].ToHash();
					if (callback != null)
					{
						// The caller's callback is stored under the callback key so the started
						// animation can reach it; when several containers match, each one gets the
						// same callback.
						hash["callback"] = callback;
					}
					// An unknown Type value matches no case, so no component is added for that
					// container.
					switch ((string)hash["Type"])
					{
						case "move":
							var moveAnimationComponent = gameObject.AddComponent<MoveAnimationComponent>();
							moveAnimationComponent.GoStep(hash);
							result.Add(moveAnimationComponent);
							break;
						case "scale":
							var scaleAnimationComponent = gameObject.AddComponent<ScaleAnimationComponent>();
							scaleAnimationComponent.GoStep(hash);
							result.Add(scaleAnimationComponent);
							break;
						case "rotate":
							var rotateAnimationComponent = gameObject.AddComponent<RotateAnimationComponent>();
							rotateAnimationComponent.GoStep(hash);
							result.Add(rotateAnimationComponent);
							break;
						case "state":
							var stateAnimationComponent = gameObject.AddComponent<StateAnimationComponent>();
							stateAnimationComponent.GoStep(hash);
							result.Add(stateAnimationComponent);
							break;
						case "display":
							var displayAnimationComponent = gameObject.AddComponent<AnimationComponent>();
							displayAnimationComponent.GoStep(hash);
							result.Add(displayAnimationComponent);
							break;
					}
				}
			}
			return result;
		}
		return null;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
