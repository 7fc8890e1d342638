/// <summary>
/// Switches objectToActivate on once, when a Player enters this trigger while its current weapon
/// equals bagsWeaponIndex and GameStatus.itemsFound is above zero.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Bags Activate Object On Trigger Enter")]
public class ActivateObjectOnTriggerEnter : UnityEngine.MonoBehaviour
{
    public ActivateObjectOnTriggerEnter() {
        bagsWeaponIndex = 7;
    }

    public int bagsWeaponIndex;
    public UnityEngine.GameObject objectToActivate;
    bool used;

    public virtual void OnTriggerEnter(UnityEngine.Collider col)
    {
        Player player;
        player = col.GetComponent<Player>();
        if (used || (player == null))
        {
            return;
        }
        if ((player.currentWeapon == bagsWeaponIndex) && (GameStatus.itemsFound > 0))
        {
            objectToActivate.SetActive(true);
            // The flag is set only on success, so a Player who enters without meeting the
            // conditions can still trigger it on a later entry.
            used = true;
        }
    }
}
