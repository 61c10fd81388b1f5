/*
 * Instantiates the configured particle prefabs under their mount points at start, keeps them
 * inactive, and lets callers switch them all on or off together. Start copies the serialized
 * prefab groups into _particleObjects with matching lengths, leaving null slots where a prefab is
 * missing. EnableParticles and DisableParticles walk that copy. FixedUpdate deactivates any
 * instance whose ParticleSystem is no longer alive, so a one-shot effect turns itself off after
 * playing.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
    public ParticleSystemArray[] mountPointParticleSystemPrefabsPairs;

    private ParticleSystemArray[] _particleObjects;

    void Start()
    {
        // With no groups configured, _particleObjects stays null and the toggle and FixedUpdate
        // methods return early.
        if (mountPointParticleSystemPrefabsPairs == null) {
            return ;
        }

        int count = mountPointParticleSystemPrefabsPairs.Length;
        _particleObjects = new ParticleSystemArray[count];

        for (int i=0; i<count; ++i) {
            ParticleSystemArray particleSystemArray = mountPointParticleSystemPrefabsPairs[i];
            int num = particleSystemArray.Length;
            _particleObjects[i] = new ParticleSystemArray(num);
            for (int j=0; j<num; ++j) {
                if (particleSystemArray[j] == null) {
                    continue;
                }

                _particleObjects[i][j]
                    = Instantiate(particleSystemArray[j], particleSystemArray.particleMountPointObject.transform.position, Quaternion.identity) as GameObject;
                _particleObjects[i][j].transform.parent = particleSystemArray.particleMountPointObject.transform;
                _particleObjects[i][j].SetActive(false);
            }
        }
    }

    public void EnableParticles()
    {
        SetParticlesEnabled(true);
    }

    public void DisableParticles()
    {
        SetParticlesEnabled(false);
    }

    private void SetParticlesEnabled(bool enabled)
    {
        if (_particleObjects == null)
        {
            return;
        }
        for (int i = 0; i < _particleObjects.Length; ++i)
        {
            for (int j = 0; j < _particleObjects[i].Length; ++j)
            {
                if (_particleObjects[i][j] == null)
                {
                    continue;
                }

                _particleObjects[i][j].SetActive(enabled);
            }
        }
    }

    void FixedUpdate()
    {
        if (_particleObjects == null)
        {
            return;
        }

        for (int i=0; i<_particleObjects.Length; ++i)
        {
            for (int j=0; j<_particleObjects[i].Length; ++j)
            {
                if (_particleObjects[i][j] == null)
                {
                    continue;
                }

                // Only a ParticleSystem on the instance's root object is checked; instances
                // without one are never auto-deactivated.
                ParticleSystem system = _particleObjects[i][j].GetComponent<ParticleSystem>();
                if (system == null)
                {
                    continue;
                }

                if (! system.IsAlive())
                {
                    _particleObjects[i][j].SetActive(false);
                }

            }
        }
       
    }
}

/// <summary>
/// Serializable so the groups can be edited and stored as part of ParticleEffect.
/// </summary>
[System.Serializable]
public class ParticleSystemArray
{
    public GameObject particleMountPointObject;
    public GameObject[] particleSystems;

    public ParticleSystemArray(int num = 0)
    {
        particleSystems = new GameObject[num];
    }

    public GameObject this[int index]
    {
        set
        {
            // Indices at or past Length are ignored on set and read back as null; a negative index
            // still throws from the array access.
            if (index >= Length)
            {
                return;
            }

            particleSystems[index] = value;
        }
        get
        {
            if (index >= Length){
                return null;
            }
            return particleSystems[index];
        }
    }

    public int Length
    {
        get
        {
            return particleSystems.Length;
        }
    }
    
}
