using UnityEngine;

namespace IXBERO.Promo
{
	/// <summary>
	/// One entry of the other-games list: the game's name and image; a tap opens its store page.
	/// </summary>
	public class OtherGameItem : MonoBehaviour
	{
		[SerializeField]
		private UILabel _nameLabel;

		[SerializeField]
		private UITexture _image;

		private SparkSocGame _game;

		#region Public API

		public void Init(SparkSocGame game)
		{
			_game = game;
			_nameLabel.text = game.Name;
			if (game.PromoImage != null)
			{
				_image.mainTexture = game.PromoImage;
			}
		}

		public void OnClick()
		{
			_game.OpenInAppStore();
		}

		#endregion
	}
}
