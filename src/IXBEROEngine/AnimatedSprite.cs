/*
 * Picks the frame from elapsed play time rather than counting frames, so the speed does not depend
 * on the frame rate.
 */
using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// Shows its sprites one after another on a SpriteRenderer while playing, looping.
	/// </summary>
	public class AnimatedSprite : MonoBehaviour
	{
		[SerializeField]
		private SpriteRenderer _spriteRenderer;

		[SerializeField]
		private Sprite[] _sprites;

		[SerializeField]
		private float _framesPerSecond = 10f;

		private bool _isPlaying;

		private float _time;

		#region Public API

		public void ReplaceSprites(Sprite[] sprites)
		{
			_sprites = sprites;
			// Restarts at frame 0 and shows it at once, even while stopped.
			_time = 0f;
			ShowFrame();
		}

		public void Play()
		{
			_isPlaying = true;
		}

		public void Stop()
		{
			_isPlaying = false;
		}

		#endregion

		private void Update()
		{
			if (_isPlaying)
			{
				// Stop leaves _time as it is, so Play resumes at the same frame.
				_time += Time.deltaTime;
				ShowFrame();
			}
		}

		private void ShowFrame()
		{
			if (_sprites != null && _sprites.Length > 0)
			{
				// With 10 frames per second and 4 sprites, 0.35 s shows sprite 3 and 0.45 s wraps
				// to sprite 0.
				_spriteRenderer.sprite = _sprites[(int)(_time * _framesPerSecond) % _sprites.Length];
			}
		}
	}
}
