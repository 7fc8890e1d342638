/// <summary>
/// Starts blood or water footprints on a FootPrints character when it leaves this trigger, using
/// the mode set in footprintsType. It does nothing while water effects are globally turned off.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/FootPrints Starter")]
public class FootPrintsStarter : UnityEngine.MonoBehaviour
{
    public FootPrintsStarter() {
        footprintsType = FootprintsType.Blood;
    }

    public FootprintsType footprintsType;

    public virtual bool StartFootPrints(FootPrints character)
    {
        switch (footprintsType)
        {
            case FootprintsType.Blood:

                // The coroutine runs on this component, but PrintsTrigger with "blood" or "water"
                // never yields, so it completes within this call.
                StartCoroutine(character.PrintsTrigger("blood"));
                break;

            case FootprintsType.Water:

                StartCoroutine(character.PrintsTrigger("water"));
                break;
        }
        // It always returns true. Any other footprintsType value starts nothing.
        return true;
    }

    public virtual void OnTriggerExit(UnityEngine.Collider col)
    {
        FootPrints character;

        // The global water-effects switch gates both types, so blood footprints also stop when
        // water effects are off.
        if (!GameStatus.enableWaterEffects)
        {
            return;
        }
        character = col.GetComponent<FootPrints>();
        if (character == null)
        {
            return;
        }
        StartFootPrints(character);
    }
}
