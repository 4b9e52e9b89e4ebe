/*
 * Holds the list of cars in the match and decides when a car is removed, revived, or counted as
 * live; a car is live while it is not falling off. While play runs and more than one car remains,
 * Update shrinks the map and keeps its NavMesh rebuilding. In the Arena1 mode it also counts down
 * the game time. GameBegin must run first to set the shrink rate and start the cars. CarDie,
 * GameOver and Victory read the same cars list and playerCar, so removing a car here changes their
 * results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarsController : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> cars = new List<GameObject>();

    [HideInInspector]
    public GameObject playerCar;

    [HideInInspector]
    public List<CarInfoItem> carInfoList = new List<CarInfoItem>();
    /// <summary>
    /// Remembers when an effect was last allowed at each exact collision point.
    /// </summary>
    private Dictionary<Vector3, System.DateTime> collisionEFTime = new Dictionary<Vector3, System.DateTime>();

    [HideInInspector]
    public string killerName;

    [HideInInspector]
    public List<CarInfoItem> killCarInfoList = new List<CarInfoItem>();

    public GameObject mapBox;

    private LocalNavMeshBuilder localNavMesh;

    private Vector3 originMapScale;
    private float mapScaleRate = 0.01f;

    private float timeAdd = 0;

    // Start is called before the first frame update
    void Start()
    {
        localNavMesh = mapBox.transform.GetComponentInChildren<LocalNavMeshBuilder>();
        originMapScale = mapBox.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.Instance.gameState != GameState.GameStateReadying && GameManager.Instance.gameState != GameState.GameStateBegin && GameManager.Instance.gameState != GameState.GameStateWaiting && (!GameManager.Instance.timeUp))
        {
            Vector3 mapScale = mapBox.transform.localScale;

            // The map keeps shrinking until both axes reach their minimum; while it shrinks, the
            // NavMesh is kept up to date.
            if (cars.Count > 1 && (mapScale.x > (originMapScale.x * GameManager.Instance.mapMinScale.x) ||
                mapScale.z > (originMapScale.z * GameManager.Instance.mapMinScale.z))) {
                // Each second removes mapScaleRate of the original size per axis: at 0.01 that is
                // 1% of the original each second.
                mapBox.transform.localScale = new Vector3(mapScale.x - Time.deltaTime * originMapScale.x * mapScaleRate, mapScale.y, mapScale.z - Time.deltaTime * originMapScale.z * mapScaleRate);
                localNavMesh.disableDymicNavMesh = false;
            } else {
                localNavMesh.disableDymicNavMesh = true;
            }


            if (cars.Count > 1 && GameManager.Instance.gameMode == GameMode.GameModeArena1) 
            {
                timeAdd += Time.deltaTime;

                // Time is counted in whole seconds; timeUp is set once leftTime reaches exactly 0.
                if (timeAdd >= 1) {
                    GameManager.Instance.leftTime -= 1;

                    if (GameManager.Instance.leftTime == 0) {
                        GameManager.Instance.timeUp = true;
                    }

                    timeAdd = 0;
                }
            }
        }

        
    }

    public GameObject getOtherTarget(GameObject thisGameObject)
    {
        GameObject otherCar = thisGameObject;

        List<GameObject> liveCar = LiveCar();

        // With one live car or fewer there is no other target; otherwise the loop redraws until it
        // picks a car other than the caller.
        if (liveCar.Count <= 1 ) {
            return null;
        }

        while (otherCar == thisGameObject)
        {
            int index = Random.Range(0, liveCar.Count);
            otherCar = liveCar[index];
        }

        return otherCar;
    }

    public List<GameObject> LiveCar()
    {
        List<GameObject> liveCar = new List<GameObject>();

        for (int index = 0; index < cars.Count; index ++)
        {
            GameObject car = cars[index];
            if (IsCarLive(car)) {
                liveCar.Add(car);
            }
        }

        return liveCar;
    }

    public int LiveCarCount() {
        int _count = 0;
        for (int index = 0; index < cars.Count; index ++)
        {
             GameObject car = cars[index];
            if (IsCarLive(car)) {
                _count ++;
            }
        }

        return _count;
    }

    public bool CollisionEF(Vector3 collisionPoint)
    {
        System.DateTime nowTime = System.DateTime.Now;

        // A point is allowed an effect the first time it is seen, and again only after more than
        // 500 ms. Keys match only on an exact Vector3.
        if (!collisionEFTime.ContainsKey(collisionPoint))
        {
            collisionEFTime[collisionPoint] = nowTime;
            return true;
        }

        System.DateTime lastTime = collisionEFTime[collisionPoint];

        System.TimeSpan ts = (nowTime - lastTime).Duration();
        if (ts.TotalMilliseconds > 500)
        {
            collisionEFTime[collisionPoint] = nowTime;
            return true;
        }
        
        return false;
    }

    public void CarDie(GameObject gameObject)
    {
        Car thisCar = gameObject.GetComponent<Car>();

        // In Arena1 a car with more than one life is revived instead of removed, at once if it is
        // the only car left.
        if (GameManager.Instance.gameMode == GameMode.GameModeArena1 && thisCar.leftLife > 1) 
        {
            if (cars.Count == 1) {
                thisCar.Revive();
            } else {
                thisCar.DelayRevive();
            }

            return;
        }

        gameObject.GetComponent<Car>().DidDie();

        int index = cars.IndexOf(gameObject);
        cars.RemoveAt(index);
        // The car leaves the list at once, so GameOver and Victory see it gone, but its object is
        // destroyed 2 s later.
        Destroy(gameObject, 2f);

        if (gameObject == playerCar)
        {
            playerCar = null;
        }
    }

    private bool IsCarLive(GameObject g)
    {
        // Also catches cars that have been destroyed, which Unity compares as equal to null.
        if (g == null)
        {
            return false;
        }
        return !g.GetComponent<Car>().GetWillDie();
    }

    public bool PlayerIsLive()
    {
        return IsCarLive(playerCar);
    }

    public void GameBegin()
    {
        // Arena1 multiplies the shrink speed and divides the NavMesh update interval by the same
        // factor.
        mapScaleRate = GameManager.Instance.mapScaleRate * ((GameManager.Instance.gameMode == GameMode.GameModeArena1) ? GameManager.Instance.arenaMapScaleRateAdd : 1);

        localNavMesh.updateTimeDuration = 1.5f / ((GameManager.Instance.gameMode == GameMode.GameModeArena1) ? GameManager.Instance.arenaMapScaleRateAdd : 1);

        localNavMesh.disableDymicNavMesh = false;

        carInfoList = new List<CarInfoItem>();
        for (int i = 0; i < cars.Count; i++)
        {
            GameObject car = cars[i];

            Car c = car.GetComponent<Car>();
            c.BeginGame();

            if (car != playerCar)
            {
                // Each non-player car is switched on after a random delay from 0 to 1.9 s, in
                // steps of 0.1 s.
                int delayTenths = Random.Range(0, 20);
                StartCoroutine(ExecuteAfterTime(car, delayTenths / 10f));
            }

            carInfoList.Add(c.carInfoItem);
        }
    }

    IEnumerator ExecuteAfterTime(GameObject car, float time)
    {
        yield return new WaitForSeconds(time);
        car.SetActive(true);
    }

    public bool GameOver()
    {
        if (GameManager.Instance.gameMode == GameMode.GameModeLine) 
        {
            // In the Line mode running out of time does not end the game.
            return (playerCar == null) || cars.Count == 1;
        } else {
            return (playerCar == null) || cars.Count == 1 || GameManager.Instance.timeUp;
        }
    }

    public bool Victory()
    {
        return PlayerIsLive() && cars.Count == 1;
    }

    public int PlayerLeftLife() {
        if (playerCar == null) {
            return 0;
        }

        Car c = playerCar.GetComponent<Car>();
        return c.leftLife;
    }

    public void SetPlayerLeftLife(int life) {
        Car c = playerCar.GetComponent<Car>();
        c.leftLife = life;
    }

    public void DebugVictory()
    {
        // Forces every other car that is not already falling to leave the map, leaving the player
        // as the winner.
        for(int index = 0; index < cars.Count; index ++)
        {
            GameObject car = cars[index];
            Car c = car.GetComponent<Car>();
            if (!c.GetWillDie())
            {
                if (car != playerCar)
                {
                    c.CarWillExit();
                }
            }
        }
    }
}
