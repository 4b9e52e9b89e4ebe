/*
 * Extends Car for the player's car and also drives the main camera. While waiting, the car spins
 * in place unless it is being dragged. BeginGame tweens the car to its default heading and the
 * camera into a tilted follow pose, and stores the camera-to-car offset that LateUpdate applies
 * each frame of play. During play, FixedUpdate sets the velocity along the heading, which DoRotate
 * sets straight from drag input. On death the camera pulls back over the map; while waiting to
 * revive, touch drags pan the camera and move revivePosition with a spinning range marker, which
 * Revive removes as it re-centres the camera.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PlayerCar : Car
{
    [Header("相机距离玩家的距离")]
    public float cameraDistance = 40;
    [Header("相机倾斜角度")]
    public float cameraRotateX = 66;
    [Header("等待-相机距离玩家的距离")]
    public float waitingCameraDistance = 5;
    [Header("等待-相机倾斜角度")]
    public float waitingCameraRotateX = 34;
    [Header("玩家在竖直方向上的偏移量")]
    public float cameraOffset = -2f;
    [Header("积分提示")]
    public GameObject killTipGameObject;

    [Header("箭头")]
    public GameObject arrowObj;

    [Header("复活最大可移动范围")]
    public Vector2 maxReviveRange = new Vector2(20, 20);
    [Header("复活移动速度")]
    public float reviveMoveSpeed = 0.8f;
    [Header("角速度")]
    public float angularSpeed = 5f;

    private Vector3 world;
    private Camera ca;
    /// <summary>
    /// positiveInfinity marks that no earlier drag point exists yet.
    /// </summary>
    private Vector3 lastPoint = Vector3.positiveInfinity;
    /// <summary>
    /// The first touch's offset from screen centre is subtracted from later touches, so a drag
    /// starts from the centre instead of jumping.
    /// </summary>
    private Vector2 touchOffset = Vector2.zero;//触摸开始的偏差
    /// <summary>
    /// This is the camera position minus the car position, set in BeginGame and Revive and applied
    /// in LateUpdate.
    /// </summary>
    private Vector3 offset;
    private GameObject placeholderCar;
    private float targetRotateY;
    private bool dragRotate;
    [HideInInspector]
    public Vector3 defaultRotate;
    protected override void Start()
    {
        base.Start();
        ca = Camera.main;

        safePositionPadding = 2f;

        arrowObj.SetActive(false);

        ca.transform.rotation = Quaternion.Euler(waitingCameraRotateX, 0, 0);
        // tan(90 - pitch) * height gives how far behind the car the camera must sit to look down
        // at it. With pitch 34 and height 5: tan(56°) ≈ 1.48, times 5 ≈ 7.41. Subtracting
        // cameraOffset (-2) puts the camera about 5.41 behind the car.
        float height = Mathf.Tan((90 - ca.transform.rotation.eulerAngles.x) * Mathf.Deg2Rad) * waitingCameraDistance;
        ca.transform.position = new Vector3(transform.position.x, waitingCameraDistance, transform.position.z - height - cameraOffset);
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        //开始游戏前旋转
        if (GameManager.Instance.gameState != GameState.GameStatePlaying || willDie)
        {
            // Only the waiting state spins the car, at 60 degrees per second, and only while no
            // drag is rotating it.
            if (GameManager.Instance.gameState == GameState.GameStateWaiting && !dragRotate)
            {
                float y = 60 * Time.deltaTime;
                transform.Rotate(0, y, 0);
            }
        }

        //复活倒计时
        if (waitingRevive)
        {
            Vector3 point = Vector3.zero;
            // The GameManager's screen depth is used as the z value for ScreenToWorldPoint below.
            Vector3 gameManagerScreenPos = ca.WorldToScreenPoint(GameManager.Instance.transform.position);
            bool needDoMove = false;
            if (Input.touchCount > 0)
            {
                Vector2 touchPosition = Input.GetTouch(0).position;
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // On touch start the reference becomes the camera's own position, so the first
                    // move is not measured from an old touch.
                    lastPoint = ca.transform.localPosition;
                    touchOffset = new Vector2(touchPosition.x - Screen.width / 2, touchPosition.y - Screen.height / 2);

                }

                point = new Vector3(touchPosition.x, touchPosition.y, gameManagerScreenPos.z);
                needDoMove = true;
            }

            if (needDoMove)
            {
                point = new Vector3(point.x - touchOffset.x, point.y - touchOffset.y, point.z);


                // Uses the camera's current pitch, so the offset between the screen point and the
                // ground point ahead of the camera follows the actual tilt.
                float height = Mathf.Tan((90 - ca.transform.localEulerAngles.x) * Mathf.Deg2Rad) * cameraDistance;
                Vector3 unprojectPoint = ca.ScreenToWorldPoint(point) - new Vector3(0, 0, height);
                if (!lastPoint.Equals(Vector3.positiveInfinity))
                {
                    float Xoffset = (unprojectPoint.x - lastPoint.x) * reviveMoveSpeed;
                    float Zoffset = (unprojectPoint.z - lastPoint.z) * reviveMoveSpeed;

                    Transform t = carsController.mapBox.transform.parent.Find("Ocean");
                    // The pan limit is ±20 when the map's sibling "Ocean" has an x scale below 7,
                    // and ±35 otherwise. The Ocean object must exist.
                    maxReviveRange = Vector2.one * (t.localScale.x < 7 ? 20 : 35);
                    // A step that would take the camera outside the range is dropped as a whole,
                    // but lastPoint still advances below.
                    if (Mathf.Abs(ca.transform.position.x + Xoffset) < maxReviveRange.x && Mathf.Abs(ca.transform.position.z + Zoffset) < maxReviveRange.y)
                    {
                        float xscale = 0.8f;
                        // With cameraRotateX 66: 0.8 + sin(24°) * 3 ≈ 0.8 + 0.41 * 3 ≈ 2.02.
                        // Translate moves along camera-local axes, so the z delta runs along the
                        // tilted up axis; this scale and the height reset on the next line turn it
                        // into flat forward motion.
                        float zscale = 0.8f + Mathf.Sin((90 - cameraRotateX) * Mathf.Deg2Rad) * 3;

                        ca.transform.Translate(Xoffset * xscale, Zoffset * zscale, 0);
                        ca.transform.position = new Vector3(ca.transform.position.x, cameraDistance, ca.transform.position.z);
                        // The revive point is the ground spot height units ahead of the camera,
                        // which is where the camera looks.
                        revivePosition = new Vector3(ca.transform.position.x, 0, ca.transform.position.z + height);
                        if (placeholderCar != null)
                        {
                            placeholderCar.transform.position = new Vector3(ca.transform.position.x, 0.1f, ca.transform.position.z + height);
                        }

                    }
                }
                lastPoint = unprojectPoint;
            }
        }

        if (placeholderCar != null)
        {
            // The range marker spins at 100 degrees per second whenever it exists.
            placeholderCar.transform.Rotate(0, 100 * Time.deltaTime, 0);
        }
    }

    /// <summary>
    /// Branches are checked in order: dying, victory, not playing, auto-drive, then disableAuto
    /// falls back to the base.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (willDie)
        {
            base.FixedUpdate();
        }
        else if (carsController.Victory())
        {
            VictoryUpdate();
        }
        else if (GameManager.Instance.gameState != GameState.GameStatePlaying)
        {
            base.FixedUpdate();
        }
        else if (!disableAuto)
        {
            // The velocity is overwritten on every physics step from the yaw and currentSpeed, so
            // outside forces don't build up while auto-driving.
            rb.velocity = Util.GetForceByAngles(transform.rotation.eulerAngles.y, currentSpeed);
        }
        else
        {
            base.FixedUpdate();
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (!willDie && GameManager.Instance.gameState == GameState.GameStatePlaying)
        {
            // Skipped while willDie, so the DidDie camera tween isn't overridden.
            ca.transform.position = transform.position + offset;
        }
        // The tip takes the camera's pitch and cancels the car's yaw, so it faces the camera
        // whatever the car's heading.
        killTipGameObject.transform.localRotation = Quaternion.Euler(ca.transform.rotation.eulerAngles.x, -transform.rotation.eulerAngles.y, 0);

        float scale_float = 0.05f;
        // Dividing by the car's scale keeps the tip's world size at 0.05; for example, a car scale
        // of 2 gives a local scale of 0.025.
        killTipGameObject.transform.localScale = new Vector3(scale_float / transform.localScale.x, scale_float / transform.localScale.y, scale_float / transform.localScale.z);
    }

    public override void BeginGame()
    {
        base.BeginGame();

        //开始游戏剩余转的角度要转完
        targetRotateY = transform.rotation.eulerAngles.y;

        // A fresh info item is made each game, with the saved name and GameManager's country code.
        carInfoItem = new CarInfoItem { Name = SaveManager.Instance.playerName, Country = GameManager.Instance.PlayerCountryCode, isPlayer = true };

        arrowObj.SetActive(true);

        transform.DORotate(defaultRotate, .5f);
        var duration = 2f;
        float angleX = cameraRotateX;
        ca.transform.DORotate(new Vector3(angleX, 0, 0), duration).SetEase(Ease.OutCirc);
        // With pitch 66 and distance 40: tan(24°) * 40 ≈ 17.8. The target z is car z - 17.8 + 2,
        // and y is 40.
        float height = Mathf.Tan((90 - angleX) * Mathf.Deg2Rad) * cameraDistance;
        Vector3 targetPosition = new Vector3(transform.position.x, cameraDistance, transform.position.z - height - cameraOffset);
        ca.transform.DOMove(targetPosition, duration).SetEase(Ease.OutCirc);

        // Taken from the tween's end position and the car's current position, so LateUpdate keeps
        // this framing during play.
        offset = targetPosition - transform.position;

    }

    protected override void AddScore(int targetKillNumber, Car targetCar)
    {
        base.AddScore(targetKillNumber, targetCar);
        // Stopping the old hide timer means a quick second kill keeps the tip visible for a full 2
        // seconds.
        StopCoroutine("DelayHiddenTip");
        // GameModeArena1 always shows +1. Other modes show targetKillNumber.
        killTipGameObject.GetComponent<TextMesh>().text = "+" + (GameManager.Instance.gameMode == GameMode.GameModeArena1 ? 1 : targetKillNumber);
        killTipGameObject.SetActive(true);

        // This list feeds GameManager.GetKillNum and GetKillCarInfo.
        carsController.killCarInfoList.Add(targetCar.carInfoItem);

        StartCoroutine("DelayHiddenTip");

    }

    protected override void OnCarCollision(Vector3 collisionPoint, float targetMess)
    {
        base.OnCarCollision(collisionPoint, targetMess);
    }
    IEnumerator DelayHiddenTip()
    {
        yield return new WaitForSeconds(2);
        killTipGameObject.SetActive(false);

    }

    public override void CarWillExit()
    {
        base.CarWillExit();
        // killerName stays null when no killer info was recorded.
        carsController.killerName = killerCarInfoItem == null ? null : killerCarInfoItem.Name;
    }
    public void ChangePalyerCarModel()
    {
        carModelID = SaveManager.Instance.playerCarID;
        CreateCarModel();
    }
    /// <summary>
    /// The skin index wraps within 1..carModelCount. With 5 models, next from 5 goes to 1 and
    /// previous from 1 goes to 5. The choice is saved before the model is rebuilt.
    /// </summary>
    public void ChangePalyerCarSkin(bool next)
    {
        int selectedIndex = SaveManager.Instance.playerCarID;
        if (next)
        {
            selectedIndex++;
        }
        else
        {
            selectedIndex--;
        }
        if (selectedIndex > GameConfig.carModelCount)
        {
            selectedIndex = 1;
        }
        else if (selectedIndex < 1)
        {
            selectedIndex = GameConfig.carModelCount;
        }
        SaveManager.Instance.SavePlayerCarID(selectedIndex);
        carModelID = selectedIndex;
        CreateCarModel();
    }

    public void DoRotate(Vector3 d)
    {
        // A drag with no vertical part is ignored, which avoids dividing by zero below.
        if (d.y.Equals(0))
        {
            return;
        }

        // Atan covers only -90 to 90 degrees, so 180 is added for downward drags. For example, d =
        // (1, -1): atan(-1) = -45, plus 180 gives a yaw of 135.
        float targetRotateOffsetY = Mathf.Atan(d.x / d.y) * Mathf.Rad2Deg;
        if (d.y < 0)
        {
            targetRotateOffsetY += 180;
        }

        transform.rotation = Quaternion.Euler(0, targetRotateOffsetY, 0);

        if (GameManager.Instance.gameState != GameState.GameStatePlaying)
        {
            // Marking the drag outside play halts the idle spin in Update until DoRotateEnd.
            dragRotate = true;
        }
    }

    public void DoRotateEnd()
    {
        dragRotate = false;
    }

    public override void DelayRevive()
    {

        base.DelayRevive();

        UIManager.Instance.ShowReviveTime();

        // The camera is placed over the random revive point with the follow pitch, but without
        // cameraOffset.
        revivePosition = RandomRevivePosition();

        float angleX = cameraRotateX;
        float fixedY = cameraDistance;
        var targetPosition = new Vector3(revivePosition.x, fixedY, revivePosition.z);

        float height = Mathf.Tan((90 - angleX) * Mathf.Deg2Rad) * fixedY;

        ca.transform.rotation = Quaternion.Euler(angleX, 0, 0);
        ca.transform.position = targetPosition - new Vector3(0, 0, height);

        placeholderCar = Instantiate(Resources.Load<GameObject>("Prefab/Game/ReviveRange"));
        placeholderCar.transform.position = new Vector3(revivePosition.x, 0.1f, revivePosition.z);
        // The marker's scale is reviveSkillRange / 20; a range of 40 gives a scale of 2 on x and
        // z.
        placeholderCar.transform.localScale = new Vector3(reviveSkillRange / 20f, 1, reviveSkillRange / 20f);
    }

    public override void Revive()
    {

        base.Revive();
        // A marker only exists after DelayRevive. Duration 0 makes both tweens snap the camera
        // into follow position at once.
        if (placeholderCar != null)
        {
            var duration = 0f;
            float angleX = cameraRotateX;
            ca.transform.DORotate(new Vector3(angleX, 0, 0), duration).SetEase(Ease.OutCirc);
            float height = Mathf.Tan((90 - angleX) * Mathf.Deg2Rad) * cameraDistance;
            Vector3 targetPosition = new Vector3(transform.position.x, cameraDistance, transform.position.z - height - cameraOffset);
            ca.transform.DOMove(targetPosition, duration).SetEase(Ease.OutCirc);

            offset = targetPosition - transform.position;
            Destroy(placeholderCar);
        }

    }
    public override void DidDie()
    {
        base.DidDie();
        float angleX = cameraRotateX;
        // The camera moves to height 35 over the world origin. tan(24°) * 35 ≈ 15.6, so z ≈ -15.6
        // + 2 = -13.6.
        int fixedY = 35;
        var duration = 1.5f;

        float height = Mathf.Tan((90 - angleX) * Mathf.Deg2Rad) * fixedY;
        Vector3 targetPosition = new Vector3(0, fixedY, -height - cameraOffset);
        ca.transform.DORotate(new Vector3(angleX, 0, 0), duration).SetEase(Ease.OutCirc);
        ca.transform.DOMove(targetPosition, duration).SetEase(Ease.OutCirc);
    }


}
