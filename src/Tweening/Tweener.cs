using UnityEngine;

namespace Tweening
{
	/// <summary>
	/// Scales its object from _fromScale to _toScale over _duration seconds (unscaled time);
	/// with _loop it goes back and forth until stopped.
	/// </summary>
	public class Tweener : MonoBehaviour
	{
		[SerializeField]
		private Vector3 _fromScale = Vector3.one;

		[SerializeField]
		private Vector3 _toScale = Vector3.one;

		[SerializeField]
		private float _duration = 0.5f;

		[SerializeField]
		private bool _loop;

		private float _elapsed;

		private bool _isPlaying;

		#region Public API

		public bool IsPlaying
		{
			get { return _isPlaying; }
		}

		public float AnimationTime
		{
			get { return _duration; }
		}

		public void Play()
		{
			if (_elapsed >= _duration && !_loop)
			{
				_elapsed = 0f;
			}
			_isPlaying = true;
			Apply();
		}

		public void Stop()
		{
			_isPlaying = false;
		}

		/// <summary>
		/// Puts the object in its start state, or with toEnd in its end state.
		/// </summary>
		public void Reset(bool toEnd)
		{
			_elapsed = toEnd ? _duration : 0f;
			Apply();
		}

		#endregion

		private void Update()
		{
			if (!_isPlaying)
			{
				return;
			}
			_elapsed += Time.unscaledDeltaTime;
			if (_elapsed >= _duration && !_loop)
			{
				_elapsed = _duration;
				_isPlaying = false;
			}
			Apply();
		}

		private void Apply()
		{
			float progress = _duration <= 0f ? 1f : _elapsed / _duration;
			if (_loop)
			{
				// Back and forth: 0..1 in the first duration, 1..0 in the second.
				progress = progress % 2f;
				progress = progress > 1f ? 2f - progress : progress;
			}
			transform.localScale = Vector3.Lerp(_fromScale, _toScale, progress);
		}
	}
}
