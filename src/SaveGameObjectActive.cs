/*
 * Persists whether this GameObject is active as a bool under the object's key.
 */
using UnityEngine;

public class SaveGameObjectActive : SaveObject {

    public override void Load(SaveDataContext context)
    {
        // Starting from the current state means the object is toggled only when LoadBool reports
        // success.
        bool active = gameObject.activeSelf;
        if(context.gameData.LoadBool(key, ref active))
        {
            gameObject.SetActive(active);
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
        context.gameData.SetBool(key, gameObject.activeSelf);
    }
}
