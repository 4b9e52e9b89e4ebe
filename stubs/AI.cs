// Stand-in for Unity's navigation (UnityEngine.AI): the navmesh is the walkable top faces of the box colliders
// that NavMeshBuilder collected, NavMesh answers SamplePosition and Raycast on it, and NavMeshAgent drives its
// object toward its destination along it, turning to face where it goes and staying on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public enum NavMeshCollectGeometry { RenderMeshes, PhysicsColliders }
    public enum NavMeshBuildSourceShape { Mesh, Terrain, Box, Sphere, Capsule, ModifierBox }

    public struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
        public float distance;
    }

    public struct NavMeshBuildSettings
    {
        public float agentRadius;
    }

    public class NavMeshBuildMarkup { }

    public struct NavMeshBuildSource
    {
        public NavMeshBuildSourceShape shape;
        public Vector3 size;
        public int area;
        public Component component;
    }

    public class NavMeshData
    {
        internal List<(Vector3 min, Vector3 max)> areas = new List<(Vector3, Vector3)>();
    }

    public struct NavMeshDataInstance
    {
        internal NavMeshData data;
        public void Remove() => NavMesh.datas.Remove(data);
    }

    public static class NavMeshBuilder
    {
        /// <summary>
        /// This stub collects only BoxColliders, skips triggers and ignores includedLayerMask and
        /// markups, whereas Unity also collects other collider shapes and filters by layer.
        /// </summary>
        public static void CollectSources(Transform root, int includedLayerMask, NavMeshCollectGeometry geometry, int defaultArea, List<NavMeshBuildMarkup> markups, List<NavMeshBuildSource> results)
        {
            results.Clear();
            var stack = new Stack<Transform>(new[] { root });
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                foreach (var box in t.gameObject.components.OfType<BoxCollider>().Where(b => !b.isTrigger))
                {
                    results.Add(new NavMeshBuildSource { shape = NavMeshBuildSourceShape.Box, size = box.size, area = defaultArea, component = box });
                }
                t.children.ForEach(stack.Push);
            }
        }

        /// <summary>
        /// Each box becomes one flat rectangle on its top face, shrunk on every side by the agent
        /// radius; Unity instead voxelizes the collected geometry into a real navmesh.
        /// </summary>
        public static bool UpdateNavMeshData(NavMeshData data, NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds)
        {
            data.areas.Clear();
            foreach (var source in sources.Where(s => s.component))
            {
                var box = ((BoxCollider)source.component).Points(out _);
                float r = buildSettings.agentRadius, top = box[1].y;
                var min = Vector3.Max(new Vector3(box[0].x + r, top, box[0].z + r), new Vector3(localBounds.min.x, top, localBounds.min.z));
                var max = Vector3.Min(new Vector3(box[1].x - r, top, box[1].z - r), new Vector3(localBounds.max.x, top, localBounds.max.z));
                if (min.x <= max.x && min.z <= max.z)
                {
                    data.areas.Add((min, max));
                }
            }
            return true;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        internal static List<NavMeshData> datas = new List<NavMeshData>();

        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID) => new NavMeshBuildSettings { agentRadius = 0.5f };

        public static NavMeshDataInstance AddNavMeshData(NavMeshData data)
        {
            datas.Add(data);
            return new NavMeshDataInstance { data = data };
        }

        /// <summary>
        /// This stub ignores areaMask, whereas Unity only samples areas that the mask includes.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = Vector3.positiveInfinity, distance = float.PositiveInfinity };
            foreach (var (min, max) in datas.SelectMany(d => d.areas))
            {
                var p = new Vector3(Mathf.Clamp(sourcePosition.x, min.x, max.x), min.y, Mathf.Clamp(sourcePosition.z, min.z, max.z));
                float d = Vector3.Distance(p, sourcePosition);
                if (d <= maxDistance && d < hit.distance)
                {
                    hit = new NavMeshHit { position = p, hit = true, distance = d };
                }
            }
            return hit.hit;
        }

        static bool Inside(Vector3 p) => datas.SelectMany(d => d.areas).Any(a => p.x >= a.min.x && p.x <= a.max.x && p.z >= a.min.z && p.z <= a.max.z);

        // true when the straight way from source to target leaves the navmesh; hit is where it leaves
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition };
            for (int i = 0; i <= 20; i++)
            {
                var p = Vector3.Lerp(sourcePosition, targetPosition, i / 20f);
                if (!Inside(p))
                {
                    hit = new NavMeshHit { position = p, hit = true, distance = Vector3.Distance(sourcePosition, p) };
                    return true;
                }
            }
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8;
        public float angularSpeed = 120;
        [NonSerialized] Vector3 destination;
        [NonSerialized] bool hasPath;
        public float remainingDistance { get; private set; }
        public NavMeshPathStatus pathStatus { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = isOn;
            return hasPath;
        }

        internal static void MoveAll(float dt)
        {
            foreach (var agent in Engine.All().SelectMany(g => g.components.OfType<NavMeshAgent>()).Where(a => a.isOn && a.hasPath).ToList())
            {
                agent.Move(dt);
            }
        }

        /// <summary>
        /// Unlike Unity's agent, which plans a path around obstacles and speeds up by acceleration,
        /// this one moves in a straight line at full speed from its first frame.
        /// </summary>
        void Move(float dt)
        {
            if (!NavMesh.SamplePosition(transform.position, out var here, 0.1f, NavMesh.AllAreas) || !NavMesh.SamplePosition(destination, out var goal, float.MaxValue, NavMesh.AllAreas))
            {
                pathStatus = NavMeshPathStatus.PathInvalid;
                return;
            }
            pathStatus = goal.distance < 0.1f ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            var way = goal.position - here.position;
            float distance = way.magnitude;
            // arrives within 0.1 of the goal
            float travel = Math.Min(speed * dt, Math.Max(0, distance - 0.1f));
            var next = here.position + way.normalized * travel;
            NavMesh.SamplePosition(next, out var onMesh, float.MaxValue, NavMesh.AllAreas);
            transform.position = onMesh.position;
            remainingDistance = distance - travel;
            if (travel > 0)
            {
                float yaw = transform.eulerAngles.y, turn = angularSpeed * dt;
                float delta = (Quaternion.LookRotation(way).eulerAngles.y - yaw + 540) % 360 - 180;
                transform.rotation = Quaternion.Euler(0, yaw + Mathf.Clamp(delta, -turn, turn), 0);
            }
        }

        internal override void Switched(bool on)
        {
            hasPath = false;
        }
    }
}
