/*
 * Displays a message toast, optionally with an action icon, and watches for the player to perform
 * that action. Show activates the toast; if it is already visible, Show first marks the previous
 * action's progression variable as done and raises closedEvent before reusing it. Show can also
 * schedule CloseDelayed after a delay. On every frame, Update closes the toast when Teseo.current
 * is dead, or when CheckAction reports the watched action, in which case it also sets the
 * progression variable named after that action to true. Close deactivates the object, raises
 * closedEvent if it was visible, and cancels any pending delayed close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIActionToast : MonoBehaviour {
    [SerializeField] UIGameActionIcon icon;
    [SerializeField] Text message;

    public PlayerAction actionToListen;
    public float displayTime;


    public event UnityAction closedEvent;



    public void Show(PlayerAction action, string localizedText, string actionID, float displayTime = 0.0f) {
        // Replacing a toast that is still visible counts its pending action as completed and tells
        // listeners it closed, before the new content is shown.
        if (gameObject.activeSelf) {
            if (actionToListen != PlayerAction.ACT_None) {
                // The progression variable key is the enum member's name, for example ACT_Roll.
                GameController.instance.Progression.variables[actionToListen.ToString()].BoolValue = true;
            }

            // This drops any CloseDelayed left pending by the earlier Show, so the old timer
            // cannot close the new toast early.
            CancelInvoke();
            if (closedEvent != null) {
                closedEvent.Invoke();
            }
        }
        else {
            gameObject.SetActive(true);
        }

        // An empty actionID means a plain message. The icon is hidden, and ACT_None makes
        // CheckAction return false, so only the timer, death or an explicit Close ends the toast.
        if (!string.IsNullOrEmpty(actionID)) {
            actionToListen = action;
            icon.actionID = actionID;
            icon.enabled = true;
        }
        else {
            actionToListen = PlayerAction.ACT_None;
            icon.actionID = null;
            icon.enabled = false;
        }

        message.text = localizedText;
        icon.UpdateImage();

        // With the default delay of 0, no timer is set and the toast stays up until the action is
        // performed, the player dies, or Close is called.
        if (displayTime > 0.0f) {
            Invoke("CloseDelayed", displayTime);
        }
    }


    void Update() {
        // The death check comes first, so a dead player's toast closes without marking its action
        // as done.
        if (Teseo.current.isDead) {
            Close();
        }
        else if (CheckAction(actionToListen)) {
            GameController.instance.Progression.variables[actionToListen.ToString()].BoolValue = true;
            Close();
        }
    }

    public void Close() {
        // Because of this guard, repeated Close calls raise closedEvent only once per showing.
        // CancelInvoke still runs in either case, which clears any pending delayed close.
        if (gameObject.activeSelf) {
            gameObject.SetActive(false);

            if (closedEvent != null) {
                closedEvent.Invoke();
            }
        }
        CancelInvoke();
    }

    void CloseDelayed() {
        Close();
    }

    /// <summary>
    /// An action counts only when its enum value shares at least one bit with the mask, so the
    /// PlayerAction values are used as bit flags.
    /// </summary>
    bool IsActionSet(int playerActions, PlayerAction action){
        return (playerActions & (int) action) != 0;
    }

    bool CheckAction(PlayerAction action) {
        if (action != PlayerAction.ACT_None){
            Teseo teseo = Teseo.current;
            // The level variable ActionFlags supplies the mask of currently enabled actions, and
            // it is read again on every call.
            VariantValue flags = GameController.instance.GetLevelVariable("ActionFlags");
            int playerActions = flags.IntValue;
            switch (action) {

                // Both attack variants also require Teseo to be in the middle of an attack.
                // Follow, Stay and Carry further down also check the companion's state.
                case PlayerAction.ACT_Attack:   
                    return teseo.inAttack && IsActionSet(playerActions, action);
                
                case PlayerAction.ACT_HeavyAttack:  
                    return teseo.inAttack && IsActionSet(playerActions, action);
                    
                case PlayerAction.ACT_Defense:   
                    return IsActionSet(playerActions, action);
                    
                case PlayerAction.ACT_Follow:       
                    return IsActionSet(playerActions, action) && teseo.companion.IsState(AriannaState.Follow);
                    
                case PlayerAction.ACT_Stay:         
                    return IsActionSet(playerActions, action) && teseo.companion.IsState(AriannaState.Stay);
                    
                case PlayerAction.ACT_HandNormal:   
                    return IsActionSet(playerActions, action);
                    
                case PlayerAction.ACT_Carry:        
                    return IsActionSet(playerActions, action) && teseo.actionCarry.isCarryingCompanion;
                    
                case PlayerAction.ACT_Lock:         
                    return IsActionSet(playerActions, action);
                    
                // The three search cases return true as soon as Arianna is no longer in the
                // matching condition. The toast then counts as done and closes, even when the
                // action's flag bit is clear.
                case PlayerAction.ACT_Search:  
                    if (Arianna.current.inJail) {
                        return IsActionSet(playerActions, action);
                    }     
                    return true;
                case PlayerAction.ACT_SearchDead: 
                    if (Arianna.current.isDead) {
                        return IsActionSet(playerActions, action);
                    }   
                    return true;

                case PlayerAction.ACT_SearchSun:    
                    if (Arianna.current.lifeless && ! Arianna.current.rechargingLife)  {
                        return IsActionSet(playerActions, action);
                    }
                    return true;
                case PlayerAction.ACT_Lamp:         
                    return IsActionSet(playerActions, action);
                    
                case PlayerAction.ACT_Interact:     
                    return IsActionSet(playerActions, action);
                    
                case PlayerAction.ACT_Roll:         
                    return IsActionSet(playerActions, action);
            }
        }
        // ACT_None, and any action not listed in the switch, falls through to false.
        return false;
    }
}
