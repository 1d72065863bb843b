/*
 * Declares no members, so all of its behavior comes from BaseAbilityScript.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;

public class QueenAleriaAbility : BaseAbilityScript
{
    #region Fields
    #endregion

    #region Ctor

    #endregion

    #region Monobehaviour

    #endregion

    #region Public

    #endregion

    #region Private
    #endregion
}
