/*
 * Spawns the drop prefab under this object and plays its particle effect, then replays the frog
 * Animator's first state and restarts the particle each time 13.6 seconds of frame time have built
 * up.
 */
using UnityEngine;

public class FrogAnimation : MonoBehaviour
{
    public GameObject forgObj;
    public GameObject dropPrefab;
    private ParticleSystem dropParticle;
    private float timeOff;

    // Start is called before the first frame update
    void Start()
    {
        GameObject drop = Instantiate(dropPrefab, transform);
        drop.transform.localRotation = Quaternion.identity;
        drop.transform.localPosition = new Vector3(0.190f, 0f, 4.0f);
        // The prefab needs a child named "bo" with a ParticleSystem, or this line throws.
        dropParticle = drop.transform.Find("bo").GetComponent<ParticleSystem>();
        dropParticle.Play();
    }

    // Update is called once per frame
    void Update()
    {
        timeOff += Time.deltaTime;
        if (timeOff >= 13.60)
        {
            forgObj.GetComponent<Animator>().Play(0);
            // Resets to zero instead of subtracting 13.6, so the frame's overshoot is dropped.
            timeOff = 0;
            Debug.Log("青蛙动画");
            dropParticle.Play();
        }
    }
}
