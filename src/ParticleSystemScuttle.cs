/*
 * Destroys this object, and DestroyTarget if one is assigned, on the first frame its particle
 * system is not playing.
 */
using UnityEngine;

public class ParticleSystemScuttle : MonoBehaviour
{
    public GameObject DestroyTarget;

    private void Update()
    {
        if (!GetComponent<ParticleSystem>().isPlaying)
        {
            if (DestroyTarget != null) Destroy(DestroyTarget);
            Destroy(gameObject);
        }
    }
}
