/*
 * Keeps one shared table of 256 Lean pools indexed by number. OBJECTPOOL values start at 128, and
 * other callers register plain integer slots, such as 11 upward. Add stores a pool in its slot,
 * Get returns whatever is there (null if nothing was registered), and the two loop helpers skip
 * empty slots.
 */
using UnityEngine;

public enum OBJECTPOOL{
    IMAGEPIECE=128,
    EMPTYSMALL,
    CHARACTER,
    BLACKSMOKE,
    SCORE,
    SCORE2,
    COMBO,
    CLEAR_MISSION,
    FRUIT_MISSION,
    TILE_MISSION,
    BUSH_MISSION,
    LEAF_MISSION,
}

public class ObjectPooler
{
    public Lean.Pool.LeanGameObjectPool[] pooler;

    static ObjectPooler _instance;

    public static ObjectPooler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ObjectPooler();

                // The table is created together with the singleton on first use. Any index outside
                // 0 to 255 throws.
                _instance.pooler = new Lean.Pool.LeanGameObjectPool[256];
            }

            return _instance;
        }
    }

    public static void Add(int type, Lean.Pool.LeanGameObjectPool pool)
    {
        Instance.pooler[type] = pool;
    }

    public static void Add(OBJECTPOOL type, Lean.Pool.LeanGameObjectPool pool)
    {
        Instance.pooler[(int)type] = pool;
    }

    public static Lean.Pool.LeanGameObjectPool Get(int type)
    {
        return Instance.pooler[type];
    }

    public static Lean.Pool.LeanGameObjectPool Get(OBJECTPOOL type)
    {
        return Instance.pooler[(int)type];
    }

    public static void AllDelayDespawn(){
        foreach(Lean.Pool.LeanGameObjectPool pool in Instance.pooler){
            if(pool==null) continue;

            pool.RemoveAllDelay();
        }    
    }

    public static int GetAllSpawnedCount(){
        int count=0;
        
        foreach(Lean.Pool.LeanGameObjectPool pool in Instance.pooler){
            if(pool==null) continue;

            count += pool.Spawned;
        }

        return count;
    }
}
