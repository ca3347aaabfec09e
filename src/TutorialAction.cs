/*
 * Shows a one-time tutorial toast for a player action, but only when the character can actually
 * perform that action. CanInteract maps each action to a check on the character's weapons, lantern
 * or companion. Starting finishes at once if the progression variable named after the action is
 * already true. Otherwise it clears the action's bit in the level's ActionFlags, shows the toast
 * with the localized message and the tutorial key, and terminates when the toast closes.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialAction : InteractObject
{
    [Tooltip("The action to listen")]
    public PlayerAction actionToExecute;
    [LocalizedText]
    public string message;

    public override bool CanInteract(Invector.vCharacter character)
    {
        Teseo teseo = (object)character as Teseo;
        switch (this.actionToExecute)
        {
            case PlayerAction.ACT_Attack:
                return teseo.meleeManager.hasAttackWeapon || teseo.meleeManager.hasWeaponAttackSheated;
            case PlayerAction.ACT_HeavyAttack:
                return teseo.meleeManager.hasAttackWeapon || teseo.meleeManager.hasWeaponAttackSheated;
            case PlayerAction.ACT_Defense:
                return teseo.meleeManager.CurrentDefenseWeapon() != null;
            case PlayerAction.ACT_Follow:
                // Follow and Stay both need the companion to accept input and not be crouched.
                return !teseo.companion.FlagIsSet(Arianna.DisableFlag.DisableInput) && !teseo.companion.crouched;
            case PlayerAction.ACT_Stay:
                return !teseo.companion.FlagIsSet(Arianna.DisableFlag.DisableInput) && !teseo.companion.crouched;
            case PlayerAction.ACT_HandNormal:
                return teseo.companion.CanBringPlayerHand();
            case PlayerAction.ACT_Carry:
                return teseo.companion.lifeless;
            case PlayerAction.ACT_Search:
                return teseo.companion.inJail;
            case PlayerAction.ACT_Lamp:
                return teseo.meleeManager.hasLantern;
            case PlayerAction.ACT_Interact:
                return true;
            case PlayerAction.ACT_Roll:
                return true;
            case PlayerAction.ACT_Lock:
                return teseo.meleeManager.hasAttackWeapon;
        }
        // Any action not listed above yields false, including ACT_None, ACT_QuickSwitch and the
        // SearchSun and SearchDead variants.
        return false;
    }

    protected override void OnStartInteraction(Invector.vCharacter player)
    {
        // The progression key is the enum member's name, so ACT_Roll reads variables["ACT_Roll"].
        // ACT_None skips this lookup.
        if (this.actionToExecute != PlayerAction.ACT_None && GameController.instance.Progression.variables[this.actionToExecute.ToString()].BoolValue)
        {
            // An action already learned shows no toast and ends at once.
            this.terminateInteraction = true;
        }
        else
        {
            int intValue = GameController.instance.GetLevelVariable("ActionFlags").IntValue;
            // Treats the action value as a bit mask and clears only its bits. If flags were 6 and
            // the action's value 4, the result would be 2.
            intValue = intValue & (int)(~this.actionToExecute);
            GameController.instance.GetLevelVariable("ActionFlags").IntValue = intValue;
            string actionForTutorial = TutorialAction.GetActionForTutorial(this.actionToExecute);
            string text = Localizations.GetText(this.message);
            UIActionToast actionToast = UIController.current.actionToast;
            actionToast.Show(this.actionToExecute, text, actionForTutorial, 0f);
            // The handler is attached after Show; OnDialogClosed both terminates the interaction
            // and detaches itself.
            actionToast.closedEvent += new UnityAction(this.OnDialogClosed);
        }
    }

    protected void OnDialogClosed()
    {
        this.terminateInteraction = true;
        UIController.current.actionToast.closedEvent -= new UnityAction(this.OnDialogClosed);
    }

    protected override void OnEndInteraction()
    {
        // Detaching again covers an interaction ended before the toast closed; removing an absent
        // handler from a delegate does nothing.
        UIController.current.actionToast.closedEvent -= new UnityAction(this.OnDialogClosed);
    }

    public static string GetActionForTutorial(PlayerAction actionToExecute)
    {
        // Maps an action to its tutorial entry name. All companion actions share "Arianna", and
        // unmapped actions give an empty string.
        string result;
        switch (actionToExecute)
        {
            case PlayerAction.ACT_Attack:
                result = "Attack";
                break;
            case PlayerAction.ACT_HeavyAttack:
                result = "HeavyAttack";
                break;
            case PlayerAction.ACT_Defense:
                result = "Defense";
                break;
            case PlayerAction.ACT_Follow:
            case PlayerAction.ACT_Stay:
            case PlayerAction.ACT_HandNormal:
            case PlayerAction.ACT_Search:
            case PlayerAction.ACT_Carry:
            case PlayerAction.ACT_SearchSun:
            case PlayerAction.ACT_SearchDead:
                result = "Arianna";
                break;
            case PlayerAction.ACT_Lamp:
                result = "Torch";
                break;
            case PlayerAction.ACT_Interact:
                result = "Interact";
                break;
            case PlayerAction.ACT_Roll:
                result = "Roll";
                break;
            case PlayerAction.ACT_Lock:
                result = "LockOn";
                break;
            case PlayerAction.ACT_QuickSwitch:
                result = "QuickSwitch";
                break;
            default:
                result = string.Empty;
                break;
        }
        return result;
    }
}
