/*
 * Builds one Lean pool per particle prefab on the first play and registers each in ObjectPooler at
 * slot 11 plus the prefab's index. Effects are spawned from those pools and despawned after the
 * particle system's duration. PlayEffect finds a pool by adding 11 to the PARTICLEEFFECT value, so
 * the prefab array order must match that enum. MoveToLight spawns from slot 23 and tweens the
 * particle along an arc in UI camera space.
 */
using UnityEngine;


public class Particle_Manager: MonoBehaviour
{

    public GameObject[] prefabParticle;

    public void Awake()
    {
        // Pools are built only when playCount is 0. DontDestroyOnLoad keeps the containers alive
        // across scenes, so later loads reuse the registered pools instead of adding duplicates.
        if (MainSceneScript.playCount == 0)
        {
            int i = 0;
            foreach (GameObject prefab in prefabParticle)
            {
                GameObject container = new GameObject("Pool_" + prefab.name);
                Lean.Pool.LeanGameObjectPool pool = container.AddComponent<Lean.Pool.LeanGameObjectPool>();
                
                // The prefab index is read as a PARTICLEEFFECT value to choose how many instances
                // to preload. Indices without a case keep the pool's default.
                switch ((PARTICLEEFFECT)i)
                {
                    case PARTICLEEFFECT.COMBOBG:
                        pool.Preload = 8;
                        break;
                    case PARTICLEEFFECT.HIGHNUMBG:
                        pool.Preload = 8;
                        break;
                    case PARTICLEEFFECT.MISSIONBG:
                        pool.Preload = 4;
                        break;
                    case PARTICLEEFFECT.GETSTAR:
                        pool.Preload = 3;
                        break;
                    case PARTICLEEFFECT.BREAKVINE:
                        pool.Preload = 4;
                        break;
                    case PARTICLEEFFECT.BREAKLEAF:
                        pool.Preload = 4;
                        break;
                    case PARTICLEEFFECT.BREAKTILE:
                        pool.Preload = 4;
                        break;
                    case PARTICLEEFFECT.BREAKBUSH:
                        pool.Preload = 4;
                        break;
                    case PARTICLEEFFECT.BOMB:
                        pool.Preload = 4;
                        break;
                    case PARTICLEEFFECT.DYNAMITE:
                        pool.Preload = 2;
                        break;
                    case PARTICLEEFFECT.FLAG:
                        pool.Preload = 4;
                        break;
                    case PARTICLEEFFECT.BONUSBG:
                        pool.Preload = 8;
                        break;
                    case PARTICLEEFFECT.BONUSLIGHT:
                        pool.Preload = 8;
                        break;
                    case PARTICLEEFFECT.MERGE:
                        pool.Preload = 8;
                        break;
                    case PARTICLEEFFECT.BREAKDYNAMITE:
                        pool.Preload = 3;
                        break;
                    case PARTICLEEFFECT.STARGOLDBONUS:
                        pool.Preload = 1;
                        break;
                    default:
                        break;
                }

                pool.Prefab = prefab;
                pool.PreloadAll();

                DontDestroyOnLoad(container);

                // The slot number is 11 plus the index: the first prefab goes to slot 11 and the
                // thirteenth to slot 23.
                ObjectPooler.Add(
                    11 + i,
                    pool);

                i++;
            }
        }
    }

    public void PlayEffect(PARTICLEEFFECT effectType, Vector3 position, Quaternion rotation, Transform parent,bool isLocal=true)
    {
        UnityEngine.GameObject effectObj;

        if (isLocal)
        {
            // With isLocal, the world position is converted into parent's local space before
            // spawning, so parent must not be null in that case.
            effectObj = ObjectPooler.Get(11 + (int)effectType).Spawn(parent.InverseTransformPoint(position), rotation, parent);

        }
        else
        {
            effectObj = ObjectPooler.Get(11 + (int)effectType).Spawn(position, rotation, parent);
        }
        
        // The despawn is delayed by the particle system's main duration, so each effect prefab
        // needs a ParticleSystem on its root.
        ObjectPooler.Get(11 + (int)effectType).Despawn(effectObj, effectObj.GetComponent<ParticleSystem>().main.duration);
    }

    public void MoveToLight(GameObject go,Vector3 from,Vector3 to,float time,System.Action<GameObject> onComplete)
    {
        // Slot 23 is the pool that Awake registered for prefab index 12.
        GameObject particle = ObjectPooler.Get(23).Spawn(from, Quaternion.identity,BlockCreate_Manager.m_EffectRoot);
        
        // Maps m_BG1's position from the game camera to the screen, then to UI camera world space,
        // then into UI camera local space, where the arc is computed.
        Vector3 center = MainSceneScript.Instance.camGame.WorldToScreenPoint(Data_Manager.Instance.m_Button_Manager.m_BG1.transform.position);
        center = MainSceneScript.Instance.camUI.ScreenToWorldPoint(center);
        center = MainSceneScript.Instance.camUI.transform.InverseTransformPoint(center);

        center.z = 0;

        Vector3 _from = MainSceneScript.Instance.camUI.transform.InverseTransformPoint(from);
        Vector3 _to = MainSceneScript.Instance.camUI.transform.InverseTransformPoint(to);

        _from.z = 0;
        _to.z = 0;

        // Swapping x and y turns the direction from _to toward the center into an offset
        // direction, and the center is pushed 5 units along it. For example, center (0,0) and _to
        // (3,0) give dir (-3,0), swapped to (0,-3) and normalized to (0,-1), which moves the
        // center to (0,-5).
        Vector3 dir = center - _to;
        float tmp = dir.y;
        dir.y = dir.x;
        dir.x = tmp;
        dir.z = 0;
        dir.Normalize();

        center = center + (dir * 5.0F);

        Transform particleTransform = particle.transform;
        
        LeanTween.value(go, 0, 1.0f, time).setOnUpdate((float v) =>
        {
            Vector3 fromOffset = _from - center;
            Vector3 toOffset = _to - center;

            // Slerping between the two offsets from the shifted center makes the particle travel
            // an arc rather than a straight line. The z value is fixed at 8 in UI camera local
            // space.
            Vector3 offset = Vector3.Slerp(fromOffset, toOffset, v);

            offset.z = 8.0f;

            particleTransform.position = MainSceneScript.Instance.camUI.transform.TransformPoint(offset + center);
        }).setOnComplete(()=> {
            // The particle is despawned after twice the flight time, and onComplete then receives
            // the original go.
            ObjectPooler.Get(23).Despawn(particle, time * 2);

            onComplete( go);
        });
    }

    void OnDestroy()
    {

    }
}
