using UnityEngine;

public class CarExit : MonoBehaviour
{
    public GameObject carObject;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Leaving the Map trigger ends the car only below height 0.7. A car bounced higher keeps
    /// playing.
    /// </summary>
    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("Map"))
        {
            Car c = carObject.GetComponent<Car>();
            if (c.transform.position.y < 0.7f)
            {
                c.CarWillExit();
            }
        }
    }
}
