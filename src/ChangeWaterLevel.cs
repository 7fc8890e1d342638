/// <summary>
/// Sets the shared underwater script's waterLevel to newWaterLevel whenever a collider carrying a
/// Player component enters this trigger; other colliders are ignored.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Misc/Change Water Level")]
public class ChangeWaterLevel : UnityEngine.MonoBehaviour
{
    public ChangeWaterLevel() {

    }

    public float newWaterLevel;

    public virtual void OnTriggerEnter(UnityEngine.Collider col)
    {
        Player player;

        player = col.GetComponent<Player>();
        if (player == null)
        {
            return;
        }
        LevelStatus.underwaterScript.waterLevel = newWaterLevel;
    }
}
