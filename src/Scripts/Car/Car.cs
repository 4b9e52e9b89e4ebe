/*
 * Builds and drives one bumper car: it spawns the car prefab and a model chosen by carModelID,
 * spins the wheels, and on each hit with another car picks a push direction and strength from
 * which ends touched and the two masses. A hit from behind a car's tail pushes it hard along the
 * hitter's heading. When the car leaves the map, CarWillExit credits the last car that hit it and
 * turns its body collider into a trigger so it falls. The ocean trigger then reports the death to
 * CarsController, which may call Revive. Revive drops the model back in at a random NavMesh point
 * and knocks nearby live cars away. Kills grow the killer's scale and mass through AddScore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.AI;

public class Car : MonoBehaviour
{
    [Header("车")]
    public GameObject carPrefab;
    [Header("碰碰车速度")]
    public float speed = 7;

    [Header("碰撞粒子")]
    public GameObject collisionPrefab;
    [Header("死亡粒子(海洋)")]
    public GameObject diePrefab;
    [Header("死亡粒子(岩浆)")]
    public GameObject dieMagmaPrefab;
    [Header("尾巴粒子")]
    public GameObject tailPrefab;

    [Header("复活技能范围")]
    public float reviveSkillRange = 15;

    [Header("碰撞速度")]
    public float collisionSpeed = 6;

    [Header("每一次杀敌的放大倍数")]
    public float scaleRate = 0.1f;
    [Header("每一次杀敌的质量倍数")]
    public float messRate = 0.05f;

    [Header("尾灯")]
    public GameObject lightPrefab;

    [Header("胜利预制体")]
    public GameObject winPrefab;

    [Header("尾部加速角度")]
    public float accelerationAngle = 45;

    [Header("尾部加速倍数")]
    public float accelerationRate = 1.6f;

    [Header("加速粒子")]
    public GameObject acceleratePrefab;
    [Header("复活粒子")]
    public GameObject revivePrefab;

    [HideInInspector]
    public float safePositionPadding = 0;

    [Header("随机点范围")]
    public float positionRange = 10;
    /// <summary>
    /// Vector3.positiveInfinity means no revive point has been set, so Revive picks a random one;
    /// any other value is used as given and then checked against the NavMesh.
    /// </summary>
    protected Vector3 revivePosition = Vector3.positiveInfinity;

    [HideInInspector]
    public GameObject lastCollisionCar;

    protected Rigidbody rb;
    /// <summary>
    /// Set on every hit and cleared by resumeAuto 0.2 s later.
    /// </summary>
    protected bool disableAuto;

    /// <summary>
    /// Set once by CarWillExit when the car starts falling off the map; Revive clears it.
    /// </summary>
    protected bool willDie;
    /// <summary>
    /// Set when the ocean trigger is first entered, so CarDie is called only once per fall.
    /// </summary>
    protected bool died;
    protected float dieTimeOff;

    protected GameObject car;//车辆预制体
    protected GameObject carModel;//车辆模型
    protected GameObject carBody;//车辆缩放物体
    protected GameObject carTailEF1;//车辆尾部粒子
    protected GameObject carTailEF2;//车辆尾部粒子

    protected GameObject carCrown;//车辆皇冠
    protected GameObject carCollider;//车辆碰撞
    protected Transform carExit;//车辆脱离
    protected Transform ownerLight;//发光的物体，废弃
    [HideInInspector]
    public CarsController carsController;
    [HideInInspector]
    public CarInfoItem carInfoItem;
    [HideInInspector]
    public CarInfoItem killerCarInfoItem;
    protected float currentSpeed;//当前速度
    [HideInInspector]
    public int scoreNumber = 0;//得分
    [HideInInspector]
    public int carModelID = 1;
    [HideInInspector]
    public int leftLife = 0;//剩余生命

    private Vector3 originLightPosition;//废弃
    private Vector3 originLightRotate;//废弃
    public bool waitingRevive = false;

    private GameObject winObj = null;

    private Transform wheelRight1;
    private Transform wheelRight2;
    private Transform wheelLeft1;
    private Transform wheelLeft2;

    protected virtual void Start()
    {
        currentSpeed = speed;

        // The car prefab must exist before CreateCarModel runs, because the model is parented
        // under it.
        car = GameObject.Instantiate(carPrefab, transform);
        car.transform.localPosition = Vector3.zero;
        carCollider = car.transform.Find("Collider").gameObject;
        carExit = car.transform.Find("Exit");
        // Gives the exit trigger a link back to this car so it can call CarWillExit.
        carExit.GetComponent<CarExit>().carObject = gameObject;

        CreateCarModel();
        carCrown = car.transform.Find("Car_Crown").gameObject;

        rb = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Can be called again to swap models: the old model is destroyed, and the body and four wheel
    /// transforms are looked up again on the new one.
    /// </summary>
    public void CreateCarModel()
    {
        if (carModel != null)
        {
            GameObject.Destroy(carModel);
        }

        var carModelPrefab = Resources.Load<GameObject>("Prefab/Game/CarModel/GTACar_q" + carModelID);
        carModel = Instantiate(carModelPrefab, car.transform);
        carModel.transform.localPosition = new Vector3(0, 0, 0);
        // The model is turned 180 degrees about Y inside the car.
        carModel.transform.localRotation = Quaternion.Euler(0, 180, 0);
        carBody = carModel.transform.Find("Box001").gameObject;
        wheelRight1 = carModel.transform.Find("Car_Wheel_1");
        wheelRight2 = carModel.transform.Find("Car_Wheel_2");
        wheelLeft1 = carModel.transform.Find("Car_Wheel_3");
        wheelLeft2 = carModel.transform.Find("Car_Wheel_4");
    }

    public virtual void BeginGame()
    {
        
    }



    protected virtual void Update()
    {
        if (GameManager.Instance.gameState == GameState.GameStatePlaying || GameManager.Instance.gameState == GameState.GameStateResult)
        {
            // Tail effects are created lazily, once per life, only while playing or showing
            // results and the car is not falling.
            if (!willDie && carTailEF1 == null)
            {
                carTailEF1 = GameObject.Instantiate(tailPrefab, car.transform);

                carTailEF1.transform.localPosition = new Vector3(-0.9f, 0.7f, -1.32f);

                carTailEF2 = GameObject.Instantiate(tailPrefab, car.transform);
                carTailEF2.transform.localPosition = new Vector3(0.6f, 0.7f, -1.32f);
            }
        }

        // When falling starts, the tail effects are removed; the null check makes this run once.
        if (carTailEF1 && willDie)
        {
            Destroy(carTailEF1);
            Destroy(carTailEF2);
        }

        if (!willDie)
        {
            // After Revive sets currentSpeed to 0, it climbs back by 2 per second: with speed 7
            // that takes 3.5 s.
            if (currentSpeed < speed)
            {
                currentSpeed += Time.deltaTime * 2;
            }
        } else {
            
            // A falling car tumbles 60 degrees per second about each axis.
            float angle = 60 * Time.deltaTime;
            transform.Rotate(angle, angle, angle);
        }

        if (GameManager.Instance.gameState == GameState.GameStatePlaying)
        {
            // Wheel spin follows current speed: at speed 7 each wheel turns 420 degrees per
            // second, negative about X.
            float f = currentSpeed * -60 * Time.deltaTime;
            wheelRight1.Rotate(f, 0, 0);
            wheelRight2.Rotate(f, 0, 0);
            wheelLeft1.Rotate(f, 0, 0);
            wheelLeft2.Rotate(f, 0, 0);
        }

    }

    protected virtual void FixedUpdate()
    {
        if (willDie)
        {
            // Replaces physics each step so the falling car drops straight down at 10 units per
            // second.
            rb.velocity = new Vector3(0, -10, 0);
        }
    }

    public void VictoryUpdate()
    {
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;
    }

    protected virtual void LateUpdate()
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Cars already falling are ignored, so a dying car cannot push others or take credit.
        if (collision.gameObject.CompareTag("Car") && (!collision.gameObject.GetComponent<Car>().GetWillDie()))
        {
            BodyLargenByCollision();

            // Restarting by name stops any earlier timer, so only the latest hit decides when
            // disableAuto is cleared.
            StopCoroutine("resumeAuto");
            lastCollisionCar = collision.gameObject;

            float targetAngles = collision.gameObject.transform.localRotation.eulerAngles.y;
            float targetMess = collision.gameObject.GetComponent<Rigidbody>().mass;
            float selfMess = rb.mass;

            bool selfTailCollision = false;
            bool targetCarCollision = false;

            Vector3 collisionPoint = Vector3.zero;
            if (collision.contacts.Length > 0)
            {
                ContactPoint p = collision.contacts[0];
                collisionPoint = p.point;
                selfTailCollision = CollisionAtTail(transform, collisionPoint);
                targetCarCollision = CollisionAtTail(collision.gameObject.transform, collisionPoint);
            }

            disableAuto = true;

            // The effect point is raised to height 1; the base OnCarCollision does nothing.
            OnCarCollision(new Vector3(collisionPoint.x, 1, collisionPoint.z), selfMess);

            // Velocity is cleared so the impulse below fully sets the new motion.
            rb.velocity = Vector3.zero;
            if (selfTailCollision)
            {
                // This car was hit in its own tail, so it is shot along the other car's heading.
                // With mass 1, collisionSpeed 6 and accelerationRate 1.6 the magnitude is 6 * (1.6
                // + 0) * 1 = 9.6; extra mass raises both factors.
                Vector3 tAngleForce = Util.GetForceByAngles(targetAngles, collisionSpeed * (accelerationRate + (selfMess - 1)) * selfMess);
                rb.AddForce(tAngleForce, ForceMode.Impulse);
            } else
            {
                if (targetCarCollision)
                {
                    // This car hit the other's tail, so it bounces straight back against its own
                    // heading, scaled by the other car's mass.
                    Vector3 tAngleForce = Util.GetForceByAngles(180 + transform.rotation.eulerAngles.y, targetMess * collisionSpeed);
                    rb.AddForce(tAngleForce, ForceMode.Impulse);
                } else {
                    Transform other = collision.gameObject.transform;
                    float angle = Util.GetMinAngleByAngles(transform.rotation.eulerAngles.y, other.rotation.eulerAngles.y);
                    
                    float parallelAngle = 20;
                    // When the headings are within 20 degrees of parallel or opposite, the other
                    // car's heading would give a poor push, so the direction from the other car to
                    // this one is used instead.
                    if (angle < parallelAngle || angle > (180 - parallelAngle)) 
                    {
                       targetAngles = Quaternion.LookRotation(new Vector3(transform.position.x - other.position.x, 0, transform.position.z - other.position.z)).eulerAngles.y;
                    }
                    
                    rb.AddForce(Util.GetForceByAngles(targetAngles, collisionSpeed * 1 * targetMess), ForceMode.Impulse);
                }
                
            }

            StartCoroutine("resumeAuto");
        }
    }

    /// <summary>
    /// A hit counts as on the tail only if two tests pass. First, the direction from the car's
    /// centre to the contact must be more than 90 degrees from its heading. Second, that line,
    /// taken modulo 180, must lie within accelerationAngle of the car's axis. Example: heading 0
    /// and contact straight behind gives LookRotation yaw 180, a difference of 180, and an Atan
    /// angle of 0, so dis is 0, below 45, and the result is true.
    /// </summary>
    private bool CollisionAtTail(Transform t, Vector3 collisionPoint)
    {
        Vector3 position = t.position;

        float v = Mathf.Atan((collisionPoint.x - position.x) / (collisionPoint.z - position.z)) * Mathf.Rad2Deg;
        Quaternion from = Quaternion.LookRotation(new Vector3(collisionPoint.x - position.x, 0, collisionPoint.z - position.z));

        float fDisAngle = Mathf.Abs(from.eulerAngles.y - t.rotation.eulerAngles.y);

        bool isAtTailArea = fDisAngle > 90 && fDisAngle < 270;

        float dis = Mathf.Abs((v - t.rotation.eulerAngles.y) % 180);

        if (isAtTailArea)
        {
            if (dis < accelerationAngle || dis > (180 - accelerationAngle))
            {
                return true;
            }
        }

        return false;
    }

    private void BodyLargenByCollision()
    {
    }

    /// <summary>
    /// A falling car gets control back on the next frame; otherwise it waits 0.2 s.
    /// </summary>
    IEnumerator resumeAuto()
    {
        if (willDie)
        {
            yield return null;
        } else {
            yield return new WaitForSeconds(0.2f);
        }

        disableAuto = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("OceanDie") && (!died))
        {
            died = true;

            carsController.CarDie(gameObject);
        }
    }

    /// <summary>
    /// Revive runs one second less than GameConfig.revivingTime after this call.
    /// </summary>
    public virtual void DelayRevive()
    {
        waitingRevive = true;
        Invoke("Revive", GameConfig.revivingTime - 1);
    }

    public virtual void Revive()
    {
        bool needTestPosition = false;
        // Remember whether the point was picked here or given, so only a given point is checked
        // against the NavMesh after the drop.
        if (revivePosition.Equals(Vector3.positiveInfinity)) 
        {
            revivePosition = RandomRevivePosition();
        } else {
            needTestPosition = true;
        }

        transform.DOKill();
        transform.position = revivePosition;

        carModel.transform.DOKill();
        carModel.transform.localPosition = new Vector3(0, 5, 0);

        // Four zero-length scale tweens, each 0.1 s apart, blink the model off, on, off, on while
        // it drops.
        carModel.transform.DOScale(Vector3.zero, 0f).SetDelay(0.1f).OnComplete(() => 
        {
             carModel.transform.DOScale(Vector3.one, 0f).SetDelay(0.1f).OnComplete(() =>
             {
                 carModel.transform.DOScale(Vector3.zero, 0f).SetDelay(0.1f).OnComplete(() =>
                 {
                     carModel.transform.DOScale(Vector3.one, 0f).SetDelay(0.1f).OnComplete(() =>
                     {
                         
                     });
                 });
             });

        });
        // The model falls from 5 units above the car to its centre over 0.5 s with a steep
        // ease-in, and the landing logic runs only once it arrives.
        carModel.transform.DOLocalMove(Vector3.zero, 0.5f, false).SetEase(Ease.InQuint).OnComplete(() => 
        {
            // Undoes the trigger set by CarWillExit so the car collides again.
            carCollider.transform.Find("Body").GetComponent<CapsuleCollider>().isTrigger = false;

            NavMeshHit hit;
            // A given revive point with no NavMesh within 0.5 units means the car landed off the
            // map, so it starts falling again at once.
            if (needTestPosition && !NavMesh.SamplePosition(revivePosition, out hit, 0.5f, NavMesh.AllAreas))
            {
                CarWillExit();
            } else {
                if (!carsController.GameOver()) {
                    
                    GameObject reviveEffect = GameObject.Instantiate(revivePrefab, transform);
                    reviveEffect.transform.localPosition = Vector3.zero;
                    GameObject.Destroy(reviveEffect, 0.5f);
                }

                // Nearby cars are knocked away only after a landing on the NavMesh.
                ReviveSkill();

            }
            // Cleared after landing, so the next revive picks a random point unless one is set
            // again.
            revivePosition = Vector3.positiveInfinity;

        });

        waitingRevive = false;
        // These run at once, before the drop animation ends, so the car is already live and
        // counted by LiveCar while falling in.
        leftLife -= 1;
        transform.position = revivePosition;
        rb.velocity = Vector3.zero;

        currentSpeed = 0;
        killerCarInfoItem = null;
        lastCollisionCar = null;

        willDie = false;
        died = false;
    }

   
    private void ReviveSkill()
    {
        List<GameObject> cars = carsController.LiveCar();

        for(int index = 0; index < cars.Count; index ++)
        {
            GameObject car = cars[index];

            if (car == gameObject) {
                continue;
            }

            Vector3 position = transform.position;

            float dis = Vector3.SqrMagnitude(car.transform.position - position);

            // Squared distances are compared, so the default range of 15 reaches cars closer than
            // 15 units (225 squared).
            if (dis < reviveSkillRange * reviveSkillRange)
            {
                car.GetComponent<Car>().BeReviveSkillHit(gameObject);
            } 
        }
    }

    /// <summary>
    /// A car hit by a revive is pushed straight away from the revived car, using the same formula
    /// as a tail hit. OnCarCollision gets positiveInfinity in place of a contact point.
    /// </summary>
    private void BeReviveSkillHit(GameObject targetCar)
    {
        BodyLargenByCollision();

        StopCoroutine("resumeAuto");
        lastCollisionCar = targetCar;

        disableAuto = true;
        rb.velocity = Vector3.zero;

        OnCarCollision(Vector3.positiveInfinity, rb.mass);

        Vector3 position = transform.position;
        Vector3 targetPosition = targetCar.transform.position;

        Quaternion q = Quaternion.LookRotation(new Vector3(position.x - targetPosition.x, 0 , position.z - targetPosition.z));

        float targetAngles = q.eulerAngles.y;
        float selfMess = rb.mass;

        Vector3 tAngleForce = Util.GetForceByAngles(targetAngles, collisionSpeed * (accelerationRate + (selfMess - 1)) * selfMess);
        rb.AddForce(tAngleForce, ForceMode.Impulse);

        StartCoroutine("resumeAuto");
    }

    protected Vector3 RandomRevivePosition()
    {
        Vector3 position = Vector3.zero;

        Vector3 selfPostion = new Vector3(transform.position.x, 0, transform.position.z);

        // Up to 100 candidates. A candidate is rejected if it lies within about 1.41 units of any
        // other car on the XZ plane (squared distance 2). If every try fails, the last candidate
        // is returned anyway.
        for (int i = 0 ; i < 100; ++ i) {
            
            position = RandomPointFromNavMesh(selfPostion, safePositionPadding);

            bool isok = true;

            foreach(GameObject car in carsController.cars) {
                if (car != gameObject) {
                    Vector3 tPostion = new Vector3(car.transform.position.x, 0, car.transform.position.z);

                    float dis = Vector3.SqrMagnitude(tPostion - position);

                    if (dis < 2) {
                        isok = false;
                        break;
                    }
                }
            }

            if (isok) {
                break;
            }
        }

        return position;
    }

    /// <summary>
    /// Takes up to 100 NavMesh points within positionRange. When positionOff is above 0, a point is
    /// rejected if a NavMesh raycast of that length in any of the four axis directions hits an
    /// edge. If RandomPoint finds no point at all, the zero vector it sets is returned at once.
    /// </summary>
    protected Vector3 RandomPointFromNavMesh(Vector3 center, float positionOff = 1) {
        for (int i = 0; i < 100; i ++) {
            Vector3 position = Vector3.zero;
            if (RandomPoint(center, positionRange, out position)) {
                // safePositionPadding defaults to 0, so the edge checks are skipped unless the
                // padding is raised.
                if (positionOff > 0) {
                    // 前后左右
                    NavMeshHit hit;
                    Vector3 leftVector = new Vector3(position.x - positionOff, position.y, position.z);
                    NavMesh.Raycast(position, leftVector, out hit, 1);

                    if (hit.hit) {
                        continue;
                    }

                    Vector3 rightVector = new Vector3(position.x + positionOff, position.y, position.z);
                    NavMesh.Raycast(position, rightVector, out hit, 1);

                    if (hit.hit) {
                        continue;
                    }

                    Vector3 upVector = new Vector3(position.x, position.y, position.z - positionOff);
                    NavMesh.Raycast(position, upVector, out hit, 1);

                    if (hit.hit) {
                        continue;
                    }

                    Vector3 downVector = new Vector3(position.x, position.y, position.z + positionOff);
                    NavMesh.Raycast(position, downVector, out hit, 1);

                    if (hit.hit) {
                        continue;
                    }
                }

                return position;
            } else {
                return position;
            }
        }

        return Vector3.zero;
    }

    protected virtual void OnCarCollision(Vector3 collisionPoint, float targetMess) {
        
    }

    public virtual void DidDie()
    {

    }

    public virtual void CarWillExit()
    {
        if (willDie)
        {
            return;
        }

        willDie = true;

        // Only the last car that hit this one before it went off the map gets the kill.
        if (lastCollisionCar != null)
        {
            Car killer = lastCollisionCar.GetComponent<Car>();

            killerCarInfoItem = killer.carInfoItem;

            if (!killer.GetWillDie()) {
                // The killer gains the victim's score plus one: a victim with score 2 gives the
                // killer 3.
                int totalAdd = scoreNumber + 1;
                killer.scoreNumber += totalAdd;
                killer.carInfoItem.killed += 1;
                killer.carInfoItem.lastUpdateKillTime = Time.time;
                killer.AddScore(totalAdd, this);
            }
        }

        // Making the body a trigger lets the car fall through the map; FixedUpdate also forces it
        // down.
        carCollider.transform.Find("Body").GetComponent<CapsuleCollider>().isTrigger = true;
    }

    private bool RandomPoint(Vector3 center, float r, out Vector3 result)
    {
        // Up to 300 random points in a sphere of radius r are each snapped to the NavMesh within 1
        // unit; the first success is returned.
        for (int i = 0; i < 300; i++)
        {
            Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * r;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(randomPoint, out hit, 1.0f, NavMesh.AllAreas))
            {
                result = hit.position;
                return true;
            }
        }

        result = Vector3.zero;
        return false;
    }

    public bool GetWillDie() {
        return willDie;
    }

    protected virtual void AddScore(int targetKillNumber, Car targetCar)
    {
        // In this mode kills still add score and counts in CarWillExit, but the car does not grow
        // or gain mass.
        if (GameManager.Instance.gameMode == GameMode.GameModeArena1)
        {
            return;
        }

        // Scale grows with score from 0.5: with scaleRate 0.1, a score of 5 gives 1.0.
        float targetScale = 0.5f + scoreNumber * scaleRate;
        transform.DOScale(new Vector3(targetScale, targetScale, targetScale), 0.5f);

        Transform car_body = carBody.transform;

        car_body.DOKill();
        car_body.DOScale(Vector3.one * 1.2f , 0.15f).OnComplete(() => {
            car_body.DOScale(Vector3.one, 0.15f);
        });


        // The exit trigger's Y scale is set against the car's scale: at scale 1.0 it is 0.6, and
        // at 2.0 it would be 0.3, so it is clamped to 0.5.
        carExit.localScale = new Vector3(1, Mathf.Max(0.6f / targetScale, 0.5f), 1);
        // Mass drives the collision impulses: with messRate 0.05, a score of 5 gives mass 1.25.
        rb.mass = 1 + scoreNumber * messRate;

        Transform carModelTransform = carModel.transform;

        carModelTransform.DOKill();
        Sequence s = DOTween.Sequence();
        s.Append(carModelTransform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.28f));
        s.Append(carModelTransform.DOScale(Vector3.one, 0.18f));
    
    }

}
