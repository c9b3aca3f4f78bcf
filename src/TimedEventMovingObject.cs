/*
 * Flies a decorative object across the island's camera view and, while it flies, drops collectable
 * items from a preallocated pool. Move starts MovementLoop, which places the object just off a
 * random side edge, optionally starts the drop loop and a fade-in sound, and moves the object each
 * frame until it leaves the island bounds. It then stops dropping, fades the sound out, hides the
 * object and invokes the caller's callback. Dropped items return themselves to the pool through
 * AddToCollectableItemPool. Clicks only play a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using IXBEROEngine;
using UnityEngine;

public class TimedEventMovingObject : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _animatedObjectSpriteRenderer;
    [SerializeField] private Transform _collectableItemsSpawnPoint;
    [SerializeField] private TimedEventCollectableItem _collectableItemPrefab;
    [SerializeField] private AudioClip[] _randomAudioClips;
    [SerializeField] private Vector2 _movementSpeed = new Vector2(-300, 150);
    [SerializeField] private int _collectableItemPoolSize = 10;
    [SerializeField] private ParticleSystem _trailingParticles;
    [SerializeField] private AudioSource _objectAudioSource;
    [SerializeField] private Clickable _clickHandler;
    [SerializeField] private AudioClip _clickSound;

    private Action _callback;
    private IsometricIsland _island;
    private Transform _cachedTransform;
    private Vector2 _spriteOffset;
    private Coroutine _collectableItemsLoop;
    private bool _isMirrored;
    private bool _canPlayMovingObjectSoundLoop;
    private Stack<TimedEventCollectableItem> _collectableItemPool = new Stack<TimedEventCollectableItem>();
    private bool _isMoving;
    private float _playClipEnd;

    private void Awake()
    {
        _clickHandler.OnClickEvent += OnMovingObjectClicked;
        CIGSettings.Instance.SfxSettingChanged += OnSfxSettingsChanged;
        _canPlayMovingObjectSoundLoop = CIGSettings.Instance.SoundEffectsEnabled;
        _cachedTransform = transform;
    }

    private void OnDestroy()
    {
        _clickHandler.OnClickEvent -= OnMovingObjectClicked;
        CIGSettings.Instance.SfxSettingChanged -= OnSfxSettingsChanged;
    }

    private void Start()
    {
        _animatedObjectSpriteRenderer.enabled = false;
        // The offset is the sprite's max bounds scaled by the renderer's local scale. It pushes
        // both the start point and the exit test that far past the edges.
        _spriteOffset = new Vector2(_animatedObjectSpriteRenderer.sprite.bounds.max.x * _animatedObjectSpriteRenderer.transform.localScale.x, _animatedObjectSpriteRenderer.sprite.bounds.max.y * _animatedObjectSpriteRenderer.transform.localScale.y);
        for (int index = 0; index < _collectableItemPoolSize; index++)
        {
            _collectableItemPool.Push(Instantiate(_collectableItemPrefab));
        }
    }

    private bool InIslandBounds
    {
        get
        {
            // True while the object is above the island bottom minus the offset and has not yet
            // passed the side edge. That edge is the right one plus the offset when mirrored, and
            // the left one minus the offset otherwise.
            if (_cachedTransform.position.y > _island.islandWorldBounds.min.y - _spriteOffset.y)
            {
                if ((_isMirrored && _cachedTransform.position.x < _island.islandWorldBounds.max.x + _spriteOffset.x) || (!_isMirrored && _cachedTransform.position.x > _island.islandWorldBounds.min.x - _spriteOffset.x))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public void Initialize(IsometricIsland island)
    {
        _island = island;
        _cachedTransform.parent = island.gameObject.transform;
    }

    public void Move(Action callback, bool achievementMaxLevelReached)
    {
        _callback = callback;
        StartCoroutine(MovementLoop(achievementMaxLevelReached));
    }

    public void PlayRandomAnounceClip()
    {
        if (_randomAudioClips.Length <= 0)
        {
            Debug.Log("There are no anouncement audioclips to play.");
            return;
        }
        
        if (_randomAudioClips.Length == 1)
        {
            SingletonMonobehaviour<AudioManager>.Instance.PlayClip(_randomAudioClips[0]);
        }
        else
        {
            SingletonMonobehaviour<AudioManager>.Instance.PlayClip(_randomAudioClips[UnityEngine.Random.Range(0, _randomAudioClips.Length)]);    
        }
    }

    private void OnSfxSettingsChanged(bool enabled)
    {
        // Acts only when the playing state differs from the new setting. Enabling restarts the
        // loop at full volume only during a flight; otherwise the source is stopped and muted, and
        // any fade loop is ended.
        if (_objectAudioSource.isPlaying != enabled)
        {
            if (enabled && _isMoving)
            {
                _objectAudioSource.volume = 1;
                _objectAudioSource.Play();
            }
            else
            {
                SingletonMonobehaviour<AudioManager>.Instance.StopFadeLoop();
                _objectAudioSource.Stop();
                _objectAudioSource.volume = 0;
            }
        }
        _canPlayMovingObjectSoundLoop = enabled;
    }

    private void ResetPosition()
    {
        // A mirrored object starts at the left viewport edge (x 0) and any other at the right edge
        // (x 1), at a random height in the upper half of the view. It is then shifted outward by
        // one offset and flipped by negating its x scale.
        _isMirrored = UnityEngine.Random.value > 0.5f;
        Vector3 startPosition = _island.islandCamera.ViewportToWorldPoint(new Vector2(_isMirrored ? 0 : 1, UnityEngine.Random.Range(0.5f, 1f)));
        _cachedTransform.position = new Vector2(_isMirrored ? startPosition.x - _spriteOffset.x : startPosition.x + _spriteOffset.x, startPosition.y + _spriteOffset.y);
        _cachedTransform.localScale = new Vector2(Mathf.Abs(_cachedTransform.localScale.x) * (_isMirrored ? -1 : 1), _cachedTransform.localScale.y);
        _animatedObjectSpriteRenderer.enabled = true;
        _trailingParticles.Play();
    }

    private IEnumerator MovementLoop(bool maxLevelReached)
    {
        ResetPosition();
        if (!maxLevelReached)
        {
            // At maximum progress no items are dropped, but the object still flies.
            _collectableItemsLoop = StartCoroutine(SpawnCollectableItemsLoop());    
        }
        
        if (_canPlayMovingObjectSoundLoop)
        {
            SingletonMonobehaviour<AudioManager>.Instance.FadeIn(_objectAudioSource, 0.1f);
        }
        // Mirroring flips the x speed, so the default (-300, 150) becomes (300, 150). Unscaled
        // time keeps the flight independent of Time.timeScale.
        var speed = new Vector2(_movementSpeed.x * (_isMirrored ? -1 : 1), _movementSpeed.y);
        while (InIslandBounds)
        {
            _cachedTransform.Translate(speed * Time.unscaledDeltaTime);
            // _isMoving is true only while frames are being stepped, and it decides whether
            // OnSfxSettingsChanged restarts the sound.
            _isMoving = true;
            yield return null;
        }
        _isMoving = false;
        if (_collectableItemsLoop != null)
        {
            StopCoroutine(_collectableItemsLoop);
        }
        if (_objectAudioSource.isPlaying)
        {
            SingletonMonobehaviour<AudioManager>.Instance.FadeOut(_objectAudioSource, 0.1f);
        }
        _trailingParticles.Stop();
        _animatedObjectSpriteRenderer.enabled = false;
        _callback();
    }

    private IEnumerator SpawnCollectableItemsLoop()
    {
        while (true)
        {
            // Drops one item every 0.5 to 2.5 real seconds until MovementLoop stops this
            // coroutine. Each item gets the island bottom as its floor and pushes itself back onto
            // the pool when it finishes.
            yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(0.5f, 2.5f));
            GetCollectableItemFromPool().StartFalling(_collectableItemsSpawnPoint.position, _island.islandWorldBounds.min.y, AddToCollectableItemPool);
        }
    }

    private void AddToCollectableItemPool(TimedEventCollectableItem item)
    {
        _collectableItemPool.Push(item);
    }

    private TimedEventCollectableItem GetCollectableItemFromPool()
    {
        if (_collectableItemPool.Count > 0)
        {
            return _collectableItemPool.Pop();
        }

        // An empty pool creates a new item. Finished items are pushed back, so the pool can end up
        // larger than _collectableItemPoolSize.
        Debug.LogWarning("Not enough collectable items in pool, instantiating a new one!");
        return Instantiate(_collectableItemPrefab);
    }

    private void OnMovingObjectClicked(GameObject go)
    {
        // A click replays the sound only after the previous one has finished. For example, a 1.5 s
        // clip clicked at 10 s ignores clicks until after 11.5 s.
        if (Time.time > _playClipEnd)
        {
            SingletonMonobehaviour<AudioManager>.Instance.PlayClip(_clickSound);
            _playClipEnd = Time.time + _clickSound.length;
        }
    }
}
