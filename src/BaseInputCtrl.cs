/*
 * Base class for components that read named input actions and answer queries about which ones are
 * pressed. Start builds the name-keyed inputs dictionary from the serialized myInputs list. After
 * that, Update calls CheckInputs each frame, which does nothing while the game is paused and
 * otherwise calls the overridable CheckPlayStateInputs. Every query helper reads only that
 * dictionary, so before Start has run each one reports that no action is found.
 */
using System.Collections.Generic;

using UnityEngine;

using SignalBusNS;
using PlayerInputsNS;
using Serializables;
using EntitiesNS;

public abstract class BaseInputCtrl : MonoBehaviour
{
    public static class Signals
    {
        public const string InputPress = "inputPress";
    }

    // The followed parameters are reserved.
    public  SignalBus signalBus = new SignalBus();
    public  CharacterEntity entity;

    [SerializeField] public SerialList<MyInputAction> myInputs = new SerialList<MyInputAction>();
    [HideInInspector] public Dictionary<string, MyInputAction> inputs = new Dictionary<string, MyInputAction>();
    
    // Maps all Input Actions within myInputs by name.
    protected void Start()
    {
        foreach (MyInputAction action in myInputs)
        {
            // If two actions share a name, the later one in myInputs replaces the earlier one in
            // the lookup.
            inputs[action.name] = action;
        }
    }

    // Checks Inputs Actions within myInputs, etc.
    protected void Update()
    {
        CheckInputs();
    }
    protected virtual void CheckInputs()
    {
        if (GameManager.PlayState.isPaused)
            return;

        CheckPlayStateInputs();
    }
    protected virtual void CheckPlayStateInputs()
    {

    }

    public bool HasInputAction(string n)
    {
        if (inputs.ContainsKey(n))
        {
            return true;
        }
        return false;
    }
    public MyInputAction GetInputAction(string n)
    {
        if (inputs.ContainsKey(n))
        {
            return inputs[n];
        }
        return null;
    }

    /// <summary>
    /// Returns true only when action n is pressed and no other registered action is pressed; an
    /// unknown name gives false.
    /// </summary>
    public bool HasOnlyInputPressed(string n)
    {
        bool returnVal = false;
        if (!inputs.ContainsKey(n)) 
            return false;

        returnVal = inputs[n].IsPressed();
        foreach (MyInputAction myInput in inputs.Values)
        {
            if (myInput.name != n && myInput.IsPressed())
            {
                returnVal = false;
                break;
            }
        }

        return returnVal;
    }
    /// <summary>
    /// First rejects any pressed action that is not named in the array, then requires every named
    /// one to be pressed. Example: with {"a","b"}, if a and b are pressed and c is not, the result
    /// is true; if c is also pressed, it is false. An empty array gives true only when nothing is
    /// pressed.
    /// </summary>
    public bool HasOnlyTheseInputsPressed(string[] myInputs)
    {
        List<string> myInputsList = new List<string>(myInputs);
        foreach (MyInputAction myInput in inputs.Values)
        {
            if (myInput.IsPressed() && !myInputsList.Contains(myInput.name))
            {
                return false;
            }
        }
        return HasTheseInputsPressed(myInputs);
    }
    /// <summary>
    /// Any name missing from the dictionary makes the result false, and an empty array yields true.
    /// </summary>
    public bool HasTheseInputsPressed(string[] myInputs)
    {
        bool[] theseInputs = new bool[myInputs.Length];

        for (int i = 0; i < myInputs.Length; i++)
        {
            string myInput = myInputs[i];
            if (!inputs.ContainsKey(myInput))
                return false;

            theseInputs[i] = inputs[myInput].IsPressed();
        }

        foreach (bool isPressed in theseInputs)
        {
            if (!isPressed)
            {
                return false;
            }
        }

        return true;
    }
}
