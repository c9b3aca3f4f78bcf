/*
 * Drives one pooled falling pickup. The spawner activates it with a start point, a floor height
 * and a return callback, and a coroutine then moves it down each frame until it falls past the
 * floor or is clicked. Both endings stop the animation, deactivate the object and hand it back
 * through the callback, so the same instance can be reused. A click also counts the pickup with
 * the collectable manager unless progress is already at its maximum.
 */
using System;
using System.Collections;
using IXBERO.Core;
using IXBEROEngine;
using Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class TimedEventCollectableItem : MonoBehaviour
{
    [Serializable]
    private class SpriteCollection
    {
        [SerializeField] private Sprite[] _sprites;
        public Sprite[] Sprites { get { return _sprites;} }
    }

    /// <summary>
    /// Each fall picks a new speed from this range and overwrites _movementSpeed, so the serialized
    /// default only holds until the first fall.
    /// </summary>
    [SerializeField][MinMaxRange(300, 1200)]
    private MinMaxRange _newMovementspeed;
    [SerializeField]
    private float _movementSpeed = 300f;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Clickable _clickHandler;
    [SerializeField] private AnimatedSprite _animation;
    [SerializeField] private SpriteCollection[] _spriteCollections;
    [SerializeField] private Tweener _startTweener;
    [SerializeField] private Tweener _clickTweener;
    [SerializeField] private ParticleSystem _clickParticles;
    [SerializeField] private AudioClip _audioClip;

    private Action<TimedEventCollectableItem> _onComplete;

    private Coroutine _fallRoutine;

    private void Awake()
    {
        _clickHandler.OnClickEvent += OnItemClicked;
    }

    private void OnDestroy()
    {
        _clickHandler.OnClickEvent -= OnItemClicked;
    }

    public void StartFalling(Vector3 position, float islandBottom, Action<TimedEventCollectableItem> onComplete)
    {
        gameObject.SetActive(true);
        transform.position = position;
        _onComplete = onComplete;
        // A random sprite set is chosen for each fall, so a reused instance can change appearance.
        _animation.ReplaceSprites(_spriteCollections[Random.Range(0, _spriteCollections.Length)].Sprites);
        _animation.Play();
        _startTweener.Reset(false);
        _startTweener.Play();
        _movementSpeed = _newMovementspeed.GetRandomValue();
        _fallRoutine = StartCoroutine(FallDownLoop(islandBottom));
    }

    private IEnumerator FallDownLoop(float islandBottomPosition)
    {
        // The item keeps falling until it sits below the floor by the sprite's top extent. For
        // example, a floor at -500 and bounds max y of 40 stop it at y <= -540. Unscaled time
        // keeps the speed independent of Time.timeScale.
        while (transform.position.y > islandBottomPosition - _spriteRenderer.sprite.bounds.max.y)
        {
            transform.position = new Vector2(transform.position.x, transform.position.y - Time.unscaledDeltaTime * _movementSpeed);
            yield return null;
        }

        if (_startTweener.IsPlaying)
        {
            _startTweener.Stop();
        }

        _animation.Stop();
        gameObject.SetActive(false);
        _onComplete(this);
    }

    private void OnItemClicked(GameObject go)
    {
        if (!SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.ProgressMaximumLevelReached)
        {
            SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.CollectedItem();
        }

        SingletonMonobehaviour<AudioManager>.Instance.PlayClip(_audioClip);

        if (_startTweener.IsPlaying)
        {
            _startTweener.Stop();
        }

        // Unsubscribing stops a second click from counting the item twice while its exit effects
        // play. WaitForParticleSystemEnd subscribes again before the item is reused.
        _clickHandler.OnClickEvent -= OnItemClicked;

        if (_fallRoutine != null)
        {
            StopCoroutine(_fallRoutine);
        }
        _clickTweener.Play();
        _clickParticles.Play();

        // Waits for whichever effect lasts longer. For example, a 0.4 s tween and 1.2 s particles
        // wait 1.2 s.
        StartCoroutine(WaitForParticleSystemEnd(Mathf.Max(_clickTweener.AnimationTime, _clickParticles.main.duration)));
    }

    private IEnumerator WaitForParticleSystemEnd(float time)
    {
        yield return new WaitForSecondsRealtime(time);

        _animation.Stop();
        gameObject.SetActive(false);
        _onComplete(this);
        _clickHandler.OnClickEvent += OnItemClicked;
    }
}
