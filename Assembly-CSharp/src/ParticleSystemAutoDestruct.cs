/*
 * Destroys its own GameObject in LateUpdate once the attached particle system reports no live
 * particles.
 */
using UnityEngine;

public class ParticleSystemAutoDestruct : MonoBehaviour {
    void LateUpdate() {
        if (particleSystem != null) 
        {
            if (particleSystem.particleCount == 0) {
                Destroy(gameObject);
            }
        }
    }
}
