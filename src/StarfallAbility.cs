/*
 * Spawns a falling star from the tagged spawn point as soon as the ability starts, then again
 * every cycle until OnAbilityFinish kills the looping sequence. Each star gets the level's tap
 * explosion radius before it is activated. OnIntroCompleted only clears GameCutscene and sends no
 * finish message.
 */
using DG.Tweening;
using System;

public class StarfallAbility : BaseAbilityScript
{
    #region Fields

    private Sequence _starfallSequence;
    private UnityEngine.Vector2 _starfallSpawnPoint;
    private float _explosionSize;

    #endregion

    #region Ctor

    public StarfallAbility()
    {
        _starfallSpawnPoint = UnityEngine.GameObject.FindWithTag("SpawnPoint_Starfall").transform.position;
        _starfallSequence = DOTween.Sequence();
    }

    #endregion

    #region Monobehaviour

    public override void OnEnable()
    {
        base.OnEnable();

        // Level 3 gets fever length 4 and radius 0.32, level 2 gets 5 and 0.6, and level 1 gets 6
        // and 0.8, so lower levels get the longer fever and the wider tap radius.
        if (_currentLevel == 3)
        {
            Reg.Instance.FeverModeLength = 4;
            _explosionSize = 0.32f;
        }
        else if (_currentLevel == 2)
        {
            Reg.Instance.FeverModeLength = 5;
            _explosionSize = 0.6f;
        }
        else if (_currentLevel == 1)
        {
            Reg.Instance.FeverModeLength = 6;
            _explosionSize = 0.8f;
        }
    }

    #endregion

    #region Public
    public override void OnAbilityStart(GenericMessage message)
    {
        base.OnAbilityStart(message);

        
        _starfallSequence = DOTween.Sequence();
        _starfallSequence.AppendCallback(() =>
        {
            CreateStar();
        });
        // The random interval is picked once, when the sequence is built, so every loop repeats
        // it. With 1.9 s, stars spawn at 0, 1.9 and 3.8 s, and so on.
        _starfallSequence.AppendInterval(UnityEngine.Random.Range(1.8f, 2f));
        // A value of -1 loops without end, so spawning continues until OnAbilityFinish kills the
        // sequence.
        _starfallSequence.SetLoops(-1);
        _starfallSequence.Play();
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);

        Reg.Instance.GameCutscene = false;
    }

    public override void OnAbilityFinish(GenericMessage message)
    {
        base.OnAbilityFinish(message);

        _starfallSequence.Kill();
    }

    #endregion

    #region Private
    private void CreateStar()
    {
        var starSpawn = ObjectPooler.Instance.GetPooledObject("Effect_Ability_Starfall");
        starSpawn.transform.position = _starfallSpawnPoint;
        var thinker = starSpawn.gameObject.GetComponent<StarThinker>();
        thinker.SetExplosionSize(_explosionSize);
        starSpawn.gameObject.SetActive(true);
    }
    #endregion
}
