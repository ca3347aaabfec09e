/*
 * On load, shows or hides target, which defaults to this object, from the level variable named by
 * key; saving writes nothing.
 */
using UnityEngine;

public class SetObjectActiveWithVar : SaveObject {

    public GameObject target;

    public bool invert = false;

    public override void Load(SaveDataContext context)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        
        VariantValue var = GameController.instance.GetLevelVariable(key);

        if (target == null)
        {
            target = gameObject;
        }

        // The value is XORed with invert, so a true variable hides the target when invert is set.
        target.SetActive(var.BoolValue ^ invert);
    }

    protected override void SaveWithContext(SaveDataContext context) { }
}
