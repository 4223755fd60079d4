/*
 * A level manager that uses LevelManager's start and update behaviour unchanged.
 */
using UnityEngine;
using SignalBusNS;

public class OfficeLevelManager : LevelManager
{
    
    public void CopealDialogue(){
    
    }
}
