/*
 * Serves character and rarity data read from local tables, optionally merged with the player's
 * saved progress. GetAllCharacters drops special balls unless asked for them, reloads the saved
 * progression, and marks each character that has a matching save entry as unlocked, copying its
 * experience and viewed flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DatabaseManager : MonoBehaviour
{
    public static DatabaseManager Instance{get {return _databaseManager;}}
    static DatabaseManager _databaseManager = null;
    void Awake(){
        if(_databaseManager != null){
            Debug.LogError(gameObject.name + ": error: already initialized",this);
        }
        _databaseManager = this;
    }

    protected void OnDestroy(){
        if(_databaseManager != null){
            _databaseManager = null;
        }
    }

    /// <summary>
    /// Save entries are matched by CharacterGUID against CharacterSaveFileKey; characters with no
    /// entry keep the values the table gives them.
    /// </summary>
    public List<Model_Character> GetAllCharacters(bool useSaveFileData = true, bool includeSpecialTypes = false){

        var localDataCharacters = new TableData_Characters().LocalData;
        if(!includeSpecialTypes){
            localDataCharacters.RemoveAll(q=>q.IsSpecialBall);
        }

        if(useSaveFileData){
            Reg.Instance.LoadCharacterProgression();

            foreach(var character in localDataCharacters){
                var matchingSaveChar = Reg.Instance.CharacterProgression.FirstOrDefault(q=>q.CharacterGUID == character.CharacterSaveFileKey);
                if(matchingSaveChar != null){
                    character.ExperienceGained = matchingSaveChar.ExperienceGained;
                    character.IsUnlocked = true;
                    character.ViewedOnce = matchingSaveChar.ViewedOnce;
                }
            }    
        }
        
        return localDataCharacters;
    }
    public List<Model_Rarity> GetAllRarities(){
        return new TableData_Rarities().LocalData;
    }
}
