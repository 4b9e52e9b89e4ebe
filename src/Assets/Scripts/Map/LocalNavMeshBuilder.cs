/*
 * On enable it creates and registers new navmesh data and builds it from physics colliders on all
 * layers under this transform, within a 200 by 50 by 200 box centred here, then starts a loop that
 * waits updateTimeDuration seconds between passes; on disable the data is unregistered, and
 * re-enabling starts over with fresh data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

// 地图的导航网格: 由地图的碰撞体生成, 地图缩小时定时重建
public class LocalNavMeshBuilder : MonoBehaviour
{
    [Header("导航网格更新间隔(秒)")]
    public float updateTimeDuration = 1.5f;
    [Header("停止动态更新导航网格")]
    public bool disableDymicNavMesh = true;

    private static readonly Vector3 boundsSize = new Vector3(200, 50, 200);

    private NavMeshData navMesh;
    private NavMeshDataInstance instance;
    private List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();

    void OnEnable()
    {
        navMesh = new NavMeshData();
        instance = NavMesh.AddNavMeshData(navMesh);
        UpdateNavMesh();
        StartCoroutine(UpdateLoop());
    }

    void OnDisable()
    {
        instance.Remove();
    }

    IEnumerator UpdateLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(updateTimeDuration);
            // While disableDymicNavMesh keeps its default of true, the loop only waits, so the
            // navmesh stays as OnEnable built it.
            if (!disableDymicNavMesh)
            {
                UpdateNavMesh();
            }
        }
    }

    void UpdateNavMesh()
    {
        NavMeshBuilder.CollectSources(transform, ~0, NavMeshCollectGeometry.PhysicsColliders, 0, new List<NavMeshBuildMarkup>(), sources);
        NavMeshBuilder.UpdateNavMeshData(navMesh, NavMesh.GetSettingsByID(0), sources, new Bounds(transform.position, boundsSize));
    }
}
