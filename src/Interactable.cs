/*
 * Chooses which InteractObject reacts to a character and drives that reaction through start,
 * polling and end. Candidates are the conditionCollections in array order (the first whose
 * conditions pass and whose object accepts the character), then the fallback interactObject.
 * StartInteraction stores the chosen object in currentObject and counts the activation.
 * UpdateInteraction is then polled until that object reports terminated, at which point it is
 * cleared and the saveObject is saved. Once maxActivation is reached, the component and its
 * collider are switched off.
 */
using Invector;
using UnityEngine;

public class Interactable : BaseInteractable
{
    public InteractObject interactObject;
    public SaveObject saveObject;
    public InteractConditionCollection[] conditionCollections = new InteractConditionCollection[0];
    private InteractObject currentObject;

    private void Awake()
    {
        // Init runs in Awake, before Start switches the reactions off.
        this.Init();
    }

    private void Start()
    {
        this.DisableAllReactions();
    }

    protected void Init()
    {
        if (this.sphereCollider == null)
        {
            this.sphereCollider = base.GetComponent<Collider>();
        }
        this.cachedTransform = base.transform;
        // A maxActivation of 0 means no limit. An interactable whose count already equals the
        // limit starts disabled along with its collider.
        if (this.maxActivation > 0 && this.activationsCount == this.maxActivation)
        {
            this.sphereCollider.enabled = false;
            base.enabled = false;
        }
    }

    public string GetMessage(vCharacter character)
    {
        // Uses the same first-match rule as GetReaction, but only over the collections. A matching
        // collection's non-empty customText wins; otherwise the default message is returned, and
        // the fallback object is not consulted.
        if (this.conditionCollections.Length > 0)
        {
            InteractConditionCollection interactConditionCollection = null;
            int i = 0;
            while (i < this.conditionCollections.Length)
            {
                if (this.conditionCollections[i].CheckAllConditions(this) && this.conditionCollections[i].interactObject.CanInteract(character))
                {
                    interactConditionCollection = this.conditionCollections[i];
                    break;
                }
                else
                {
                    i++;
                }
            }
            if (interactConditionCollection != null && !string.IsNullOrEmpty(interactConditionCollection.customText))
            {
                return interactConditionCollection.customText;
            }
        }
        return this.message;
    }

    public InteractObject current
    {
        get
        {
            return this.currentObject;
        }
    }

    public void Disable()
    {
        base.enabled = false;
    }

    public bool IsInRange(vCharacter player)
    {
        // Stays in range during a running interaction even after the component was disabled, but
        // only while some reaction accepts the player.
        return (base.enabled || this.inInteraction) && !(this.GetReaction(player) == null);
    }

    public virtual bool StartInteraction(vCharacter player)
    {
        // Only one interaction runs at a time. Returns false when busy or when no reaction accepts
        // the player.
        if (this.currentObject == null && !this.inInteraction)
        {
            this.currentObject = this.GetReaction(player);
            if (this.currentObject != null)
            {
                this.inInteraction = true;
                this.activationsCount++;
                // The limit is applied before the reaction starts. For example, with maxActivation
                // 2 the second start raises the count to 2 and disables the component and
                // collider, but that interaction still runs.
                if (this.maxActivation > 0 && this.activationsCount >= this.maxActivation)
                {
                    this.DisableInteraction();
                }
                this.currentObject.StartInteraction(player);
                return true;
            }
        }
        return false;
    }

    public virtual void EndInteraction()
    {
        // An early end is honoured only for interruptable or continuous-press interactions;
        // otherwise the reaction runs until UpdateInteraction sees it terminated.
        if (this.currentObject != null && (this.interruptable || this.continousPress) && this.inInteraction)
        {
            this.StopReaction();
        }
    }

    public bool UpdateInteraction()
    {
        bool result = false;
        if (this.currentObject != null)
        {
            // Returns true while the reaction runs. On the call that finds it terminated, it stops
            // it, saves and returns false. With no current object it returns false.
            result = !this.currentObject.terminated;
            if (this.currentObject.terminated)
            {
                this.StopReaction();
                this.Save();
            }
        }
        return result;
    }

    private void StopReaction()
    {
        // Needs a non-null currentObject; every caller checks this first.
        this.currentObject.EndInteraction();
        this.inInteraction = false;
        this.currentObject = null;
    }

    public void DisableInteraction()
    {
        base.enabled = false;
        base.GetComponent<Collider>().enabled = false;
    }

    public void EnableInteraction()
    {
        base.enabled = true;
        base.GetComponent<Collider>().enabled = true;
    }

    protected void DisableAllReactions()
    {
        for (int i = 0; i < this.conditionCollections.Length; i++)
        {
            if (this.conditionCollections[i].interactObject != null)
            {
                this.conditionCollections[i].interactObject.enabled = false;
            }
        }
        if (this.interactObject != null)
        {
            this.interactObject.enabled = false;
        }
    }

    protected InteractObject GetReaction(vCharacter player)
    {
        // Every collection's interactObject is dereferenced here, so each collection must have one
        // assigned.
        if (this.conditionCollections.Length > 0)
        {
            bool flag = false;
            for (int i = 0; i < this.conditionCollections.Length && !flag; i++)
            {
                if (this.conditionCollections[i].CheckAllConditions(this) && this.conditionCollections[i].interactObject.CanInteract(player))
                {
                    return this.conditionCollections[i].interactObject;
                }
            }
        }
        // The fallback is tried only when no collection matched.
        if (this.interactObject != null && this.interactObject.CanInteract(player))
        {
            return this.interactObject;
        }
        return null;
    }

    public void Save()
    {
        // Saving and loading do nothing when no saveObject is assigned.
        if (this.saveObject != null)
        {
            this.saveObject.SaveWithContext();
        }
    }

    public void Load()
    {
        if (this.saveObject != null)
        {
            this.saveObject.Load();
        }
    }
}
