/*
 * Picks spawn positions from this object's child transforms, which serve as hidden markers, and
 * finds the nearest other character to a point.
 */
using UnityEngine;

public class SpawnPoints : MonoBehaviour
{
    public Vector3 sceneCenter;

    int nest = 0;
    CharacterManager[] cms;
    bool isNest = false;
    public float betweenCharacterDistance = 100;

    void Start()
    {
        // Markers are only positions, so their renderers and colliders are turned off at start.
        foreach (Transform childTrans in this.transform)
        {
            MeshRenderer mr = childTrans.GetComponent<MeshRenderer>();
            if (mr)
                mr.enabled = false;
            Collider col = childTrans.GetComponent<Collider>();
            if (col)
                col.enabled = false;
        }
    }

    public Vector3 GetRandomSpawnPoint()
    {
        int randomIndex = Random.Range(0, this.transform.childCount);
        Transform rt = this.transform.GetChild(randomIndex);

        // During a retry, isNest keeps the array found on the first pick, so FindObjectsOfType
        // runs once per request.
        if (!isNest)
            cms = FindObjectsOfType<CharacterManager>();

        foreach (CharacterManager cm in cms)
        {
            if (Vector3.Distance(cm.transform.root.position, rt.position) < betweenCharacterDistance)
            {
                // When a picked marker is too close to a character, the method retries with a new
                // random marker. nest counts these retries. A pick made when nest is 11 is
                // returned even if it is crowded, so at most 12 markers are tried.
                if (nest > 10)
                {
                    isNest = false;
                    nest = 0;
                    return rt.position;
                }

                isNest = true;
                nest++;
                return GetRandomSpawnPoint();
            }
        }
        // Both counters are reset so the next request starts fresh.
        isNest = false;
        nest = 0;

        return rt.position;
    }

    public Vector3 GetNearEnemyPoint(Vector3 p)
    {
        // The start value sceneCenter is returned when no other character is found.
        cms = FindObjectsOfType<CharacterManager>();

        Vector3 minEnemyPoint = sceneCenter;
        float minDis = float.MaxValue;

        foreach (CharacterManager cm in cms)
        {
            Vector3 enemyPoint =cm.transform.root.position;
            float tempDis = Vector3.Distance(enemyPoint, p);
            // A character within 0.1 of p is skipped, so one standing at the query point itself is
            // never chosen.
            if (tempDis < 0.1)
                continue;

            if (minDis > tempDis)
            {
                minEnemyPoint = enemyPoint;
                minDis = tempDis;
            }
        }

        print(minEnemyPoint);
        return minEnemyPoint;
    }
}
