/*
 * Shows a customer's score as a slider fill from 0 to 1 and loads their avatar asynchronously.
 * Init starts the avatar load and sets the progress straight away. SetAvatar clears the old sprite
 * and shows a placeholder until LoadSpriteDone swaps in the loaded texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UICustomerScoreSlider : MonoBehaviour
{
	private const string AVATAR_NAME = "UI_List_Head";

	[SerializeField] private Image _avatar;
	[SerializeField] private GameObject _avatarTemp;
	[SerializeField] private Slider _slider;
	
	public void Init(Customer customer)
	{
		SetAvatar(customer.CharacterData.AvatarIndex);

		// Multiplying by 1.0f makes this a float division. Example: 30 of 50 gives 0.6, and 70 of
		// 50 gives 1.4, which is capped to 1. Only the upper end is capped here.
		var progress = customer.CurrentScore / (customer.CharacterData.MaxScore * 1.0f);
		
		if(progress >= 1f)
			progress = 1f;
		
		_slider.value = progress;
	}

	private void SetAvatar(int index)
	{
		_avatar.sprite = null;
		_avatarTemp.SetActive(true);
		// The asset name is the prefix followed by the index. Example: index 3 loads
		// "UI_List_Head3".
		var item = new AssetItem("uitexture/avatars", new string[] { AVATAR_NAME + index })
			.SetHotUpdate(true)
			.SetFinishCallBack(LoadSpriteDone, null, null);
		ResourcesManager.Instance.Load(item);
	}

	/// <summary>
	/// The placeholder is hidden only when loading succeeds. The sprite covers the whole texture
	/// with a centred pivot, and the item is unloaded whether or not the load succeeded.
	/// </summary>
	private void LoadSpriteDone(AssetItem targetItem)
	{
		if (targetItem.AssetStage == EASSETSTAGE.Loaded)
		{
			_avatarTemp.SetActive(false);
			var texture = targetItem.AssetObjectDic[targetItem.AssetNameList[0]] as Texture2D;
			var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			_avatar.sprite = sprite;
		}
		ResourcesManager.Instance.UnLoad(targetItem);
	}
}
