/*
 * Drives a computer-controlled car over a NavMesh, inheriting physics, lives and collision
 * handling from Car. Start sets the follow probability from the player's level, a random heading,
 * a flag sprite and one or two lives. BeginGame picks the first wander point. Each FixedUpdate
 * first handles dying, time-up, readying, sole-survivor and disableAuto cases. It then alternates
 * between wandering to random NavMesh points and chasing a car chosen by carsController.
 * Collisions stop and disable the agent, and FixedUpdate re-enables it on a later step.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.AI;
using UnityEngine.UI;

public class AICar : Car
{

    /// <summary>
    /// Car being chased; cleared when a collision sends this car back to wandering.
    /// </summary>
    private GameObject target;
    [Header("信息组件")]
    public GameObject infoGameObject;
    [Header("名字组件")]
    public GameObject nameGameObject;
    [Header("国家组件")]
    public GameObject conutryGameObject;

    [Header("ai行动改变最小时间")]
    public int aiFollowMin = 2;
    [Header("ai行动改变最大时间")]
    public int aiFollowMax = 5;
    [Header("ai追随目标的概率")]
    public float aiFollowProbability = 0.2f;

    private NavMeshAgent navMeshAgent;

    /// <summary>
    /// negativeInfinity means "no destination yet"; FixedUpdate returns early until BeginGame
    /// replaces it.
    /// </summary>
    private Vector3 targetPosition = Vector3.negativeInfinity;

    /// <summary>
    /// Seconds spent following the current target, compared with nextAiFollowTime to decide when to
    /// re-choose.
    /// </summary>
    private float aiFollowTime = 0;
    private float nextAiFollowTime = 0;

    private AICarMoveType nextAiMoveType;


    protected override void Start()
    {
        base.Start();

        // Level data, when found, overrides the inspector value of aiFollowProbability.
        CarLevelItem cItem = CarLevelItem.GetCarLevel(SaveManager.Instance.playerLevel);
        if (cItem != null){
            aiFollowProbability = cItem.aiprobability;
        }
        // Random.Range on ints excludes the maximum, so with 2 and 5 this gives 2, 3 or 4 seconds.
        nextAiFollowTime = Random.Range(aiFollowMin, aiFollowMax);
        transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);//设置出生朝向
        SpriteRenderer spriteRenderer = conutryGameObject.GetComponent<SpriteRenderer>();
        Sprite sp = null;
        // Values 5 to 9 out of 0 to 9 mean half the cars try the player's flag. The car's Country
        // is changed only if that sprite loads; otherwise its own flag is used.
        if (Random.Range(0,10) >= 5){
            sp = Resources.Load<Sprite>("UI/Guoqi/" + GameManager.Instance.PlayerCountryCode);
        }
        if (sp == null){
            sp = Resources.Load<Sprite>("UI/Guoqi/" + carInfoItem.Country);
        }else{
            carInfoItem.Country = GameManager.Instance.PlayerCountryCode;
        }
        
        spriteRenderer.sprite = sp;
        nameGameObject.GetComponent<TextMesh>().text = carInfoItem.Name;
        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        // For example, aiRevive 0.3 passes for draws 0 to 29, giving a 30% chance of two lives.
        if (Random.Range(0,100) < GameConfig.aiRevive * 100){
            leftLife = 2;
        }else{
            leftLife = 1;
        }
    }

    public override void BeginGame()
    {
        base.BeginGame();
        targetPosition = RandomPointFromNavMesh(transform.position, 1f);
    }

    protected override void FixedUpdate()
    {
        if (willDie){
            base.FixedUpdate();
            return;
        }
        // In this arena mode, a time-up freezes the car in place with the agent off.
        if (GameManager.Instance.gameMode == GameMode.GameModeArena1){
            if (GameManager.Instance.timeUp == true){
                navMeshAgent.enabled = false;
                rb.velocity = Vector3.zero;
                return;
            }
        }
        if (GameManager.Instance.gameState == GameState.GameStateReadying || GameManager.Instance.gameState == GameState.GameStateNone){
            base.FixedUpdate(); 
            navMeshAgent.enabled = false;
            return;
        }
        // With one car left in carsController.cars, steering gives way to VictoryUpdate.
        if (carsController.cars.Count == 1)
        {
            navMeshAgent.enabled = false;
            VictoryUpdate();
            return;
        }
        if (disableAuto){
            base.FixedUpdate();
            return;
        }

        // The agent stays disabled until a real destination exists.
        if (targetPosition.Equals(Vector3.negativeInfinity) == true){
            print("target invail!!!");
            return;
        }else{
            // Also restores acceleration and angular speed, which OnCarCollision zeroed.
            if (navMeshAgent.enabled == false){
                navMeshAgent.enabled = true;
                navMeshAgent.acceleration = 800;
                navMeshAgent.angularSpeed = 400;
            }
        }
        //车速的设置
        navMeshAgent.speed = currentSpeed;
        // Re-choose behaviour when the destination is reached, or when an active follow has lasted
        // nextAiFollowTime.
        if (pathComplete() || (nextAiMoveType == AICarMoveType.AICarMoveTypeFollow && target != null && !willDie && aiFollowTime >= nextAiFollowTime))
        { //如果到达目标点或者跟随时间到了
            aiFollowTime = 0;
            // With probability 0.2, draws 0 to 19 of 0 to 99 choose following, a 20% chance. The
            // follow destination is set further down from target's position.
            if (Random.Range(0,100) < aiFollowProbability * 100){
                //跟随
                nextAiMoveType = AICarMoveType.AICarMoveTypeFollow;

                target = carsController.getOtherTarget(gameObject);
                nextAiFollowTime = Random.Range(aiFollowMin, aiFollowMax);

            }else{
                nextAiMoveType = AICarMoveType.AICarMoveTypeMove;

                targetPosition = RandomPointFromNavMesh(transform.position, 1f);
            }
            
        }
        // With three or fewer cars alive, a wandering car switches to chasing. It picks a new
        // target only if it has none or the current one is dying.
        if (nextAiMoveType != AICarMoveType.AICarMoveTypeFollow && carsController.LiveCarCount() <= 3)
        {
            if (target == null || target.GetComponent<Car>().GetWillDie() == true)
            {
                aiFollowTime = 0f;
                target = carsController.getOtherTarget(gameObject);

                nextAiMoveType = AICarMoveType.AICarMoveTypeFollow;
            }
        }
        if (nextAiMoveType == AICarMoveType.AICarMoveTypeFollow && target != null){
            //跟随中
            if (target.GetComponent<Car>().GetWillDie() == false){
                targetPosition = target.transform.position;
            }
            aiFollowTime += Time.deltaTime;
        }
        
        // Destination is refreshed every physics step so a followed car is tracked as it moves.
        navMeshAgent.SetDestination(targetPosition);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // Tilts the label to the camera's pitch and cancels the car's yaw so it stays facing the
        // view.
        infoGameObject.transform.localRotation = Quaternion.Euler(Camera.main.transform.rotation.eulerAngles.x, -transform.rotation.eulerAngles.y, 0f);
        // Inverse of the car's scale keeps the label at 0.5 world size however large the car
        // grows.
        infoGameObject.transform.localScale = new Vector3(0.5f / transform.localScale.x, 0.5f / transform.localScale.y, 0.5f / transform.localScale.z);
        // Height grows with car scale: scale 1 gives 1.4, and scale 0.5 gives 0.
        infoGameObject.transform.localPosition = new Vector3(0, (transform.localScale.x - 0.5f) * 2.8f, 0);
    }

    protected override void OnCarCollision(Vector3 collisionPoint, float targetMess)
    {
        //AI 碰撞后的特效，位置，大小
        navMeshAgent.speed = 0f;
        navMeshAgent.acceleration = 0f;
        navMeshAgent.angularSpeed = 0f;
        navMeshAgent.enabled = false;
        base.OnCarCollision(collisionPoint, targetMess);
        // positiveInfinity marks a collision with no contact point, so no effect is spawned.
        if (collisionPoint.Equals(Vector3.positiveInfinity) == false){
            if (carsController.CollisionEF(collisionPoint) == true){
                GameObject go = GameObject.Instantiate(collisionPrefab, collisionPoint, Quaternion.identity);
                GameObject.Destroy(go, 1f);
            }
        }
        // When this car is lighter than or equal to the other, it may give up the chase. It keeps
        // chasing only in a two-car duel with the player alive. Otherwise draws 6 to 9 out of 0 to
        // 9, a 40% chance, drop the target and wander.
        if (rb.mass <= targetMess){
            int carCount = carsController.cars.Count;
            if (carCount == 2 && carsController.PlayerIsLive() == true){
                return;
            }else{
                if (Random.Range(0,10) > 5){
                    target = null;
                    targetPosition = RandomPointFromNavMesh(transform.position, 1f);
                }
            }
        }
    }

    public override void CarWillExit()
    {
        base.CarWillExit();
        navMeshAgent.enabled = false;
        infoGameObject.SetActive(false);
    }

    public override void Revive()
    {
        base.Revive();
        infoGameObject.SetActive(true);
    }

    /// <summary>
    /// Only a finite, complete path with remaining distance strictly between 0 and 0.5 counts as
    /// arrived. A distance of exactly 0, which can occur before a path is computed, does not count.
    /// </summary>
    private bool pathComplete()//检查是否到达第一个目标点
    {
        //计算从导航物体到目标点的距离
        float distance = this.navMeshAgent.remainingDistance;
        //如果值不等于无穷 , 而且导航状态为完成 , 而且距离大于0 , 小于停止距离判定为寻路完成.
        if (distance.Equals(float.PositiveInfinity) == false && this.navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete && distance > 0 && distance < 0.5)
        {
            return true;
        }
        return false;
    }
}
