/*
 * Runs one ball's lifecycle on a reused object. Awake caches child effects, original scales and
 * sorting order. OnEnable and OnDisable subscribe to the pause and resume messages and, when the
 * whole object is deactivated, reset its state. The input methods switch it between selected,
 * linked and default visuals, and SetBallKilled updates Reg counters and deactivates it.
 * ExplodeBombBall kills nearby balls, then sets off the neighbouring bombs one after another
 * through a DOTween sequence. That sequence broadcasts the line-destroyed start and end messages.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// One ball: type, selection visuals, spawn-area state, death and bomb chains. A magic ball grants
/// extra time.
/// </summary>
public class GameBall : MonoBehaviour
{
    /// <summary>
    /// World-space radius of a bomb blast around its explosion point.
    /// </summary>
    public float ColliderOverlapRadius;
    public SpriteRenderer BallSpriteRenderer;

    private int _ballType;
    private Transform _effectBallSelected;
    private Transform _effectBallSelectedCombo;
    private Transform _effectMagicBallSparkles;
    
    private bool _isLinked;
    private bool _isSelected;
    private int _positionInLine;
    private bool _isLargeBall;

    private bool _isInteractable;
    private int _baseSpriteIndex;

    private bool _leftSpawnArea;

    private int _originalLayerOrder;
    private float _originalTransformScale;
    private float _originalRenderSpriteScale;

    private Rigidbody2D _rigidbody2D;

    private void Awake()
    {
        // -1 marks a ball whose type has not yet been set by SetBallType.
        _ballType = -1;

        _rigidbody2D = GetComponent<Rigidbody2D>();
        // Each effect child is dereferenced at once, so a missing child makes Awake throw.
        _effectBallSelected = transform.FindChild("Effect_Ball_Selected");
        _effectBallSelected.gameObject.SetActive(false);

        _effectBallSelectedCombo = transform.FindChild("Effect_Ball_Selected_Combo");
        _effectBallSelectedCombo.gameObject.SetActive(false);

        _effectMagicBallSparkles = transform.FindChild("Effect_Ball_MagicType");
        _effectMagicBallSparkles.gameObject.SetActive(false);
        
        // The originals are kept so SetBallStateDefault and SetLargeBall can restore them; only
        // the x scale is stored and later applied to both x and y.
        _originalLayerOrder = BallSpriteRenderer.sortingOrder;
        _originalRenderSpriteScale = BallSpriteRenderer.transform.localScale.x;
        _originalTransformScale = transform.localScale.x;

        // A ball created while the game is not running starts frozen, until OnEnable or a resume
        // message unpauses it.
        if (!Reg.Instance.GameRunning)
        {
            _rigidbody2D.Pause();
        }
    }

    private void OnDisable()
    {
        // Teardown runs when the ball goes back to the pool, not when only this component is
        // disabled.
        if (gameObject.activeInHierarchy)
        {
            return;
        }

        Messenger.RemoveListener<GenericMessage>(Constants.Messages.Global_GamePaused.ToString(), OnPaused);
        Messenger.RemoveListener<GenericMessage>(Constants.Messages.Global_GameResumed.ToString(), OnResumed);

        // Besides clearing the flag, this fades the sprite to half alpha for the next reuse.
        SetInteractable(false);
        _leftSpawnArea = false;
        _isLinked = false;
        _isSelected = false;
        _isLargeBall = false;

        // Restores scale, sorting order and base sprite, and hides all three effects, including
        // the magic sparkles set by SetBallType.
        SetBallStateDefault();
    }

    private void OnEnable()
    {
        Messenger.AddListener<GenericMessage>(Constants.Messages.Global_GamePaused.ToString(), OnPaused);
        Messenger.AddListener<GenericMessage>(Constants.Messages.Global_GameResumed.ToString(), OnResumed);

        // Undoes the freeze from Awake or an earlier pause; UnPause also restores any velocity
        // Pause stored.
        if (Reg.Instance.GameRunning)
        {
            _rigidbody2D.UnPause();
        }
    }

    private void Update()
    {
        
    }

    private void OnPaused(GenericMessage message)
    {
        _rigidbody2D.Pause();
    }

    private void OnResumed(GenericMessage message)
    {
        _rigidbody2D.UnPause();
    }

    public void SetBallType(int ballType)
    {
        // If no character has this BallTypeID, FirstOrDefault gives null and reading
        // BallSpriteIndex throws.
        var character = DatabaseManager.Instance.GetAllCharacters(false, true).FirstOrDefault(q => q.BallTypeID == ballType);
        // Includes the special types, as BallSpawner does, so magic, bomb and egg balls resolve.
        SetBallType(ballType, character.BallSpriteIndex);
    }

    public void SetBallType(int ballType, int spriteIndex)
    {
        _ballType = ballType;
        if (_ballType == BallType.Magic)
        {
            // A magic ball counts as already out of the spawn area, so it is usable without the
            // trigger.
            _leftSpawnArea = true;
            _effectMagicBallSparkles.gameObject.SetActive(true);
        }

        // The base index is kept so the selected, linked and default sprites can all be rebuilt
        // from it by name.
        _baseSpriteIndex = spriteIndex;
        BallSpriteRenderer.SetSprite("BallTilemap_" + spriteIndex);
    }

    public void SetLargeBall(bool isLargeBall)
    {
        _isLargeBall = isLargeBall;
        // A large ball is scaled to 1.4; a ball that is not goes back to its own scale.
        transform.localScale = isLargeBall ? new Vector3(1.4f, 1.4f, 1.4f) : new Vector3(_originalTransformScale, _originalTransformScale);
    }

    public int GetBallType()
    {
        return _ballType;
    }

    public bool IsLargeBall()
    {
        return _isLargeBall;
    }

    /// <summary>
    /// Only a call with interactable false and setAlphaFaded true dims to 0.5 alpha; any other call
    /// gives full alpha, so (false, false) disables the ball with no visible change.
    /// </summary>
    public void SetInteractable(bool interactable, bool setAlphaFaded = true)
    {
        _isInteractable = interactable;

        if (!interactable && setAlphaFaded)
        {
            BallSpriteRenderer.color = new Color(1, 1, 1, 0.5f);
        }
        else
        {
            BallSpriteRenderer.color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// A ball that is interactable but still in the spawn area returns true only when
    /// includeSpawnArea is false.
    /// </summary>
    public bool IsInteractable(bool includeSpawnArea = true)
    {
        if (!includeSpawnArea)
        {
            return _isInteractable;
        }

        return _isInteractable && _leftSpawnArea;
    }

    public bool HasLeftSpawnArea()
    {
        return _leftSpawnArea;
    }

    public void SetHasLeftSpawnArea(bool hasLeftSpawnArea)
    {
        _leftSpawnArea = hasLeftSpawnArea;
    }

    public void SetBallKilled(bool forceExtraTime = false, bool playSoundEffect = true)
    {
        // Remove from cache
        Reg.Instance.CachedAllBallInLevel.Remove(_ballType);

        // Show explosion
        var effect = ObjectPooler.Instance.GetPooledObject("Effect_Ball_Destroyed");
        // The pooled explosion effect is placed before it is activated, so it appears at the ball
        // rather than wherever it was last used.
        effect.transform.position = transform.position;
        effect.gameObject.SetActive(true);

        if (playSoundEffect)
        {
            MasterAudio.PlaySound("ball_destroyed");
        }
        
        // Show time text
        if ((_ballType == BallType.Magic && !Reg.Instance.GameInOvertime) || forceExtraTime)
        {
            var timeText = ObjectPooler.Instance.GetPooledObject("TextExtraTime");
            timeText.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f);
            timeText.gameObject.SetActive(true);

            var sequence = DOTween.Sequence();
            // The text rises 0.35 units over 0.2 s relative to its start, stays one second, then
            // is hidden for reuse.
            sequence.Append(timeText.transform.DOMoveY(0.35f, 0.2f).SetRelative());
            sequence.AppendInterval(1);
            sequence.AppendCallback(() =>
            {
                timeText.gameObject.SetActive(false);
            });
            sequence.Play();
        }

        // A large ball counts as four toward NumberOfBalls, e.g. 10 balls with one large one
        // killed leaves 6.
        if (_isLargeBall)
        {
            Reg.Instance.NumberOfBalls -= 4;
        }
        else
        {
            Reg.Instance.NumberOfBalls--;
        }

        // Destroy
        gameObject.SetActive(false);
    }

    public void OnInputClick(int positionInLine)
    {
        // A bomb does not join the line; it opens the aiming overlay, which later calls
        // ExplodeBombBall.
        if (_ballType == BallType.Bomb)
        {
            var bombOverlay = ObjectPooler.Instance.GetPooledObject("BallBombAimingOverlay");
            bombOverlay.gameObject.SetActive(true);
            bombOverlay.GetComponent<BombAimingOverlay>().SetAnchorPoint(this);
        }
        else
        {
            // The ball joins the shared line in Reg.Instance.CurrentBallsInLine and shows the
            // selected look, using whatever _positionInLine it last held.
            Reg.Instance.CurrentBallsInLine.Add(this);
            SetSpriteAsSelected();
        }
    }

    public void OnInputRelease()
    {
        _effectBallSelected.gameObject.SetActive(false);
        _effectBallSelectedCombo.gameObject.SetActive(false);
    }

    public void OnInputEnter(int count)
    {
        // The position decides the effect in SetSpriteAsSelected and the sorting order in
        // SetSpriteAsLinked.
        _positionInLine = count;
        SetSpriteAsSelected();
    }

    public void OnInputExit()
    {
        // Leaving a ball turns it from selected (order 120, larger scale) into linked (order 100
        // plus position, smaller enlargement).
        SetSpriteAsLinked();
    }

    public void SetBallStateDefault()
    {
        transform.localScale = new Vector3(_originalTransformScale, _originalTransformScale);
        
        BallSpriteRenderer.transform.localScale = new Vector3(_originalRenderSpriteScale, _originalRenderSpriteScale);
        BallSpriteRenderer.sortingOrder = _originalLayerOrder;
        BallSpriteRenderer.SetSprite("BallTilemap_" + _baseSpriteIndex);

        _effectBallSelected.gameObject.SetActive(false);
        _effectBallSelectedCombo.gameObject.SetActive(false);
        _effectMagicBallSparkles.gameObject.SetActive(false);
    }

    private void SetSpriteAsSelected()
    {
        BallSpriteRenderer.transform.localScale = new Vector3(_originalRenderSpriteScale + 0.3f, _originalRenderSpriteScale + 0.3f);
        BallSpriteRenderer.sortingOrder = 120;
        BallSpriteRenderer.SetSprite("BallTilemap_Selected_" + _baseSpriteIndex);

        // Positions up to 3 show the plain selection effect; from 4 on the combo effect replaces
        // it, e.g. 3 shows plain, 4 shows combo.
        if (_positionInLine <= 3)
        {
            _effectBallSelected.gameObject.SetActive(true);
            _effectBallSelectedCombo.gameObject.SetActive(false);
        }

        if (_positionInLine > 3)
        {
            _effectBallSelected.gameObject.SetActive(false);
            _effectBallSelectedCombo.gameObject.SetActive(true);
        }
    }

    private void SetSpriteAsLinked()
    {
        _effectBallSelected.gameObject.SetActive(true);

        BallSpriteRenderer.transform.localScale = new Vector3(_originalRenderSpriteScale + 0.1f, _originalRenderSpriteScale + 0.1f);
        // Later balls in the line sort above earlier ones, e.g. positions 2 and 5 get orders 102
        // and 105.
        BallSpriteRenderer.sortingOrder = 100 + _positionInLine;
        BallSpriteRenderer.SetSprite("BallTilemap_Linked_" + _baseSpriteIndex);
    }

    public void ExplodeBombBall(Vector2 explosionPoint)
    {
        // Clearing the flag first keeps this bomb out of the chain queried below, so it cannot
        // schedule itself again.
        _isInteractable = false;

        MasterAudio.PlaySound("ball_explode_bomb");
        MasterAudio.PlaySound("ball_destroyed");

        // Only colliders on the Default layer are hit.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(explosionPoint, ColliderOverlapRadius, 1 << LayerMask.NameToLayer("Default"));
        // The count starts at 1 for the bomb itself.
        var numberOfBallsDestroyed = 1;

        // The bomb dies silently here because both sounds were already played above.
        SetBallKilled(false, false);
        foreach (Collider2D hit in colliders)
        {
            if (hit.CompareTag("GameBall"))
            {
                var currentBall = hit.GetComponent<GameBall>();
                // Only non-bomb balls that are interactable and out of the spawn area die now;
                // bombs are left for the timed chain below.
                if (currentBall.GetBallType() != BallType.Bomb
                    && currentBall.IsInteractable())
                {
                    numberOfBallsDestroyed++;
                    currentBall.SetBallKilled(false, false);
                }
            }
        }

        // The query is repeated after the kills, so the balls just deactivated drop out and mostly
        // bombs remain.
        colliders = Physics2D.OverlapCircleAll(explosionPoint, ColliderOverlapRadius, 1 << LayerMask.NameToLayer("Default"));

        var secondaryExplosionSequence = DOTween.Sequence();

        // The intervals grow by 0.1 s per bomb, so three bombs go off 0.1, 0.3 and 0.6 s after the
        // sequence starts.
        var timeInterval = 0.1f;

        foreach (Collider2D hit in colliders)
        {
            if (hit.CompareTag("GameBall"))
            {
                var script = hit.GetComponent<GameBall>();
                if (script.GetBallType() == BallType.Bomb && script.IsInteractable())
                {
                    secondaryExplosionSequence.AppendInterval(timeInterval);
                    secondaryExplosionSequence.AppendCallback(() =>
                    {
                        // An earlier bomb of the chain may have set this one off already, and
                        // the pool may have made it another ball since.
                        if (script.GetBallType() == BallType.Bomb && script.IsInteractable())
                        {
                            script.ExplodeBombBall(script.transform.position);
                        }
                    });

                    timeInterval += 0.1f;
                }
            }
        }

        // The start message runs after every chained bomb and counts only this bomb's own kills,
        // since each chained bomb broadcasts its own.
        secondaryExplosionSequence.AppendCallback(() =>
        {
            Messenger.Broadcast(Constants.Messages.Balls_Line_Destroyed_Started.ToString(), new BallLineDestroyedMessage()
            {
                NumberBallsDestroyed = numberOfBallsDestroyed,
                LastBallDestroyedPosition = transform.position
            });
        });

        // The end message follows the start message by 0.1 s.
        secondaryExplosionSequence.AppendInterval(0.1f);

        secondaryExplosionSequence.AppendCallback(() =>
        {
            Messenger.Broadcast(Constants.Messages.Balls_Line_Destroyed_Ended.ToString(), new BallLineDestroyedMessage()
            {
                NumberBallsDestroyed = numberOfBallsDestroyed,
                LastBallDestroyedPosition = transform.position
            });
        });

        secondaryExplosionSequence.Play();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("BallSpawner"))
        {
            // Entering a trigger tagged BallSpawner makes the ball interactable at full alpha and
            // marks it as out of the spawn area.
            SetInteractable(true);
            _leftSpawnArea = true;
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Only impacts with a relative speed above 10 play the bounce sound.
        if (coll.relativeVelocity.magnitude > 10)
        {
            MasterAudio.PlaySound("ball_bounce");
        }
    }
}
