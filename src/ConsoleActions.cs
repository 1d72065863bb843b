/*
 * Debug commands that change the current character's experience or which characters are unlocked.
 * Each command writes the change into the Reg registry, saves it, then clears and rebuilds the
 * character map icons so the map reflects the change. The two experience commands also redraw both
 * progress bars from the current character. Other code reaches these commands through the static
 * Instance, which Awake sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

internal class ConsoleActions : MonoBehaviour
{
    public ExperienceProgressBar ExperienceProgressBar;
    public MagicAbilityProgressBar MagicAbilityProgressBar;

    private static ConsoleActions _consoleActions = null;
    /// <summary>
    /// Returns whichever instance last ran Awake, and null before any has.
    /// </summary>
    public static ConsoleActions Instance
    {
        get
        {
            return _consoleActions;
        }
    }

    void Awake()
    {
        // A second instance logs an error but still replaces the first.
        if (_consoleActions != null)
        {
            Debug.LogError(name + ": error: already initialized", this);
        }

        _consoleActions = this;
    }
    public void UpdateXP(int xpToAdd)
    {
        // A negative xpToAdd lowers the total; for example, 120 plus -30 stores 90.
        Reg.Instance.CurrentCharacter.ExperienceGained = Reg.Instance.CurrentCharacter.ExperienceGained + xpToAdd;

        // This update runs before Save so the new total is in the registry when it is written.
        Reg.Instance.UpdateCharacterProgress(Reg.Instance.CurrentCharacter);
        Reg.Instance.Save();
        // The map's icons hold the characters as they were read, so they are read again.
        CharacterMapManager.Instance.ResetAllButtons();
        CharacterMapManager.Instance.GenerateMapIcons();

        ExperienceProgressBar.SetExperienceLevel(Reg.Instance.CurrentCharacter, 0);
        MagicAbilityProgressBar.SetExperienceLevel(Reg.Instance.CurrentCharacter);
    }

    public void ResetXP()
    {
        // Sets the total to zero outright rather than subtracting the current amount.
        Reg.Instance.CurrentCharacter.ExperienceGained = 0;

        Reg.Instance.UpdateCharacterProgress(Reg.Instance.CurrentCharacter);
        Reg.Instance.Save();
        CharacterMapManager.Instance.ResetAllButtons();
        CharacterMapManager.Instance.GenerateMapIcons();

        ExperienceProgressBar.SetExperienceLevel(Reg.Instance.CurrentCharacter, 0);
        MagicAbilityProgressBar.SetExperienceLevel(Reg.Instance.CurrentCharacter);
    }

    public void UnlockRandomCharacter()
    {
        List<Model_Character> charsToChooseFrom = DatabaseManager.Instance.GetAllCharacters(true, false);
        // Only characters whose IsUnlocked is false are candidates for the random pick.
        Model_Character chosenChar = charsToChooseFrom.Where(q => !q.IsUnlocked).ToList().GetRandomItemFromList();

        // UnlockOrder is the current entry count, so with three saved entries the new one gets 3.
        Reg.Instance.UnlockCharacter(new Reg.CharacterProgress() { CharacterGUID = chosenChar.CharacterSaveFileKey, ExperienceGained = 0, UnlockOrder = Reg.Instance.CharacterProgression.Count});
        Reg.Instance.Save();

        CharacterMapManager.Instance.ResetAllButtons();
        CharacterMapManager.Instance.GenerateMapIcons();
    }

    public void UnlockCharacterByID(int ballTypeID)
    {
        List<Model_Character> charsToChooseFrom = DatabaseManager.Instance.GetAllCharacters(true, false);
        // ballTypeID must match a character, or chosenChar is null and reading its key throws.
        Model_Character chosenChar = charsToChooseFrom.FirstOrDefault(q => q.BallTypeID == ballTypeID);

        Reg.Instance.UnlockCharacter(new Reg.CharacterProgress() { CharacterGUID = chosenChar.CharacterSaveFileKey, ExperienceGained = 0, UnlockOrder = Reg.Instance.CharacterProgression.Count });
        Reg.Instance.Save();

        CharacterMapManager.Instance.ResetAllButtons();
        CharacterMapManager.Instance.GenerateMapIcons();
    }

    public void UnlockAllCharacters()
    {
        List<Model_Character> charsToChooseFrom = DatabaseManager.Instance.GetAllCharacters(true, false);
        // Reading the characters reloads the saved progression, so every entry but the starting
        // character's is dropped after it and the re-added characters start again at zero.
        Reg.Instance.CharacterProgression.RemoveAll(q => q.CharacterGUID != new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d"));

        // Numbering starts at 1 and rises by one per added character, so four added characters get
        // 1 to 4.
        int unlockOrder = 1;
        foreach (var item in charsToChooseFrom.Where(q=>q.CharacterSaveFileKey != new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d"))) //starting character is automatically unlocked
        {
            Reg.Instance.CharacterProgression.Add(new Reg.CharacterProgress() { CharacterGUID = item.CharacterSaveFileKey, ExperienceGained = 0, UnlockOrder = unlockOrder }); 
            unlockOrder++;
        }

        // Points the current character at the one entry kept above, so it stays valid after the
        // rebuild.
        Reg.Instance.CurrentCharacterID = new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d");
        Reg.Instance.Save();
        CharacterMapManager.Instance.ResetAllButtons();
        CharacterMapManager.Instance.GenerateMapIcons();
    }
}
