/*
 * Keeps converting balls while the fever runs. At intro completion, a looping DOTween sequence
 * calls ConvertRandomBall and then waits _sequenceInterval, repeating until OnAbilityFinish kills
 * it. Each call picks the highest eligible ball, sets it to type 4 and pushes it with an explosion
 * force. Higher levels shorten the interval, so conversions come more often.
 */
using System.Collections.Generic;
using System.Linq;
using Constants;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class FrogJumpAbility : BaseAbilityScript
{
    private List<GameObject> _allBalls;
    private Sequence _ballSequence;
    private float _sequenceInterval;

    public FrogJumpAbility()
    {
        // The sequence is created here so the Kill in OnAbilityFinish has a sequence to act on
        // even if the intro never ran.
        _ballSequence = DOTween.Sequence();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Reg.Instance.FeverModeLength = 8;

        if (_currentLevel == 1)
        {
            _sequenceInterval = 1.5f;
        }
        else if (_currentLevel == 2)
        {
            _sequenceInterval = 1f;
        }
        else if (_currentLevel == 3)
        {
            _sequenceInterval = 0.5f;
        }
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);
        // The cutscene flag is cleared before the loop starts, so conversions run with
        // GameCutscene false.
        Reg.Instance.GameCutscene = false;

        _ballSequence = DOTween.Sequence();
        _ballSequence.AppendCallback(this.ConvertRandomBall);
        _ballSequence.AppendInterval(_sequenceInterval);
        // A loop count of -1 repeats forever, and only the Kill in OnAbilityFinish stops it. This
        // gives one conversion attempt every 1.5 s at level 1, every 1 s at level 2 and every 0.5
        // s at level 3.
        _ballSequence.SetLoops(-1);
        _ballSequence.Play();
    }

    public override void OnAbilityFinish(GenericMessage message)
    {
        base.OnAbilityFinish(message);
        // Kill(false) stops the loop without completing it, so no extra ConvertRandomBall call
        // runs on finish.
        _ballSequence.Kill(false);
    }

    private void ConvertRandomBall()
    {
        // Magic balls, bombs and balls already converted to type 4 are not candidates.
        _allBalls =
            GameObject.FindGameObjectsWithTag("GameBall").Where(q => q.GetComponent<GameBall>().IsInteractable(true) &&
                                                                             q.GetComponent<GameBall>().GetBallType() != BallType.Magic && q.GetComponent<GameBall>().GetBallType() != BallType.Bomb
                                                                             && q.GetComponent<GameBall>().GetBallType() != 4)
                .ToList();
        GameObject highestBall = null;
        foreach (var ball in _allBalls)
        {
            // The first candidate is taken without the raycast check, so it can win when nothing
            // higher qualifies.
            if (highestBall == null)
            {
                highestBall = ball;
            }
            else // check if ball is higher than current ball
            {
                var gameBall = ball.GetComponent<GameBall>();
                if (gameBall.IsInteractable(true) && gameBall.GetBallType() != 4)
                {
                    // A later ball replaces the current pick only when it is higher and a 1-unit
                    // downward raycast on the Default layer hits a collider.
                    if (ball.transform.position.y > highestBall.transform.position.y)
                    {
                        var hit =
                            Physics2D.Raycast(ball.transform.position, Vector2.down, 1f,
                                1 << LayerMask.NameToLayer("Default"));
                        if (hit.collider != null)
                        {
                            highestBall = ball;
                        }
                    }
                }
            }
        }

        if (highestBall == null)
        {
            // With no candidate, this tick does nothing and the next loop iteration tries again.
            return;
        }

        MasterAudio.PlaySound("character_ability_frogHop");
        var gb = highestBall.GetComponent<GameBall>();
        gb.SetBallType(4);
        var rb = gb.GetComponent<Rigidbody2D>();
        // The push comes from a point 1 unit below the ball at a random x within 8 units on either
        // side, with force 800 and radius 30.
        rb.AddExplosionForce(800f,
            new Vector3(Random.Range(gb.transform.position.x - 8f, gb.transform.position.x + 8f),
                gb.transform.position.y - 1f,
                gb.transform.position.z),
            30f);
    }
}
