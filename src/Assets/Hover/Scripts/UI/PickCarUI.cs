/*
 * Runs a car-selection carousel. The car list, sorted by its sort field, is shown as five
 * instantiated models centred on currentIndex with wraparound. One button below the row reflects
 * whether the centred car is selected, buyable with coins, level-locked, free through a reward
 * video, or selectable. Arrow buttons or a horizontal drag tween the row by one slot, and 0.6 s
 * later UpdateCars destroys and rebuilds all five models around the new index. Until then the
 * arrows and the unlock button are disabled and willDragScroll blocks drags. UnlockAction spends
 * coins or starts the video, saves the unlock list and chosen car through SaveManager, and
 * refreshes the player's model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;


public class PickCarUI : MonoBehaviour,IPointerDownHandler,IBeginDragHandler,IDragHandler
{

    public GameObject carContentObj;
    public GameObject unlockObj;
    public GameObject unlockIconObj;
    public GameObject unlockTextObj;

    public GameObject leftBtnObj;
    public GameObject rightBtnObj;
    public GameObject playerCoinObj;
    public GameObject detailObj;

    /// <summary>
    /// Base scale of the side models; the centre model gets carScale * carMidScale, e.g. 40 * 1.5 =
    /// 60.
    /// </summary>
    [Header("车辆放大倍数")]
    public float carScale = 40;

    [Header("当前车辆放大倍数")]
    public float carMidScale = 1.5f;
    /// <summary>
    /// Position of the centred car in carUnlockItems; it stays 1 if the saved car id is not in the
    /// list.
    /// </summary>
    private int currentIndex = 1;

    private bool waitingReward = false;

    [Header("车容器外边距")]
    public float padding = 40;

    private List<CarUnlockItem> carUnlockItems;

    /// <summary>
    /// The five live models from left to right. Slot 2 is the centre, and slots 0 and 4 are scaled
    /// to 0 so they can grow in during a slide.
    /// </summary>
    private List<GameObject> cars = new List<GameObject>();

    /// <summary>
    /// Coin counter tween, kept alive by SetAutoKill(false) so it can be killed before a new
    /// purchase starts another.
    /// </summary>
    private Sequence mScoreSequence;

    // Use this for initialization
    void Start()
    {
        UpdateCoin(SaveManager.Instance.coinCount);
    }

    private void OnEnable()
    {
        UpdateCoin(SaveManager.Instance.coinCount);
        // The first enable builds and sorts the list and centres the saved car. Later enables keep
        // the carousel and only refresh the button, e.g. after the coin balance changed.
        if (carUnlockItems == null)
        {

            carUnlockItems = new List<CarUnlockItem>(CarUnlockItem.items);
            carUnlockItems.Sort(SortCar);
            for (int i = 0; i < carUnlockItems.Count; i++)
            {
                if (carUnlockItems[i].id == SaveManager.Instance.playerCarID)
                {
                    currentIndex = i;
                    break;
                }
            }
            UpdateCars();
        }
        else
        {
            UpdateUnlockBtn();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The arrow button is disabled only during a slide, so the centre car spins at 100 degrees
        // per second only while the row is at rest.
        if (leftBtnObj.GetComponent<Button>().enabled)
        {
             cars[2].transform.Find("carInner").Rotate(0,100 * Time.deltaTime,0);
      
        }
    }

    /// <summary>
    /// Layout width used for slot spacing, in carContentObj's local units.
    /// </summary>
    static float ScreenWidth = 800;

    private void UpdateCoin(int val)
    {
        playerCoinObj.GetComponent<Text>().text = val + "";
    }

    private void UpdateCars()
    {
        foreach (GameObject obj in cars)
        {
            Destroy(obj);
        }
        cars = new List<GameObject>();
        List<int> indexs = new List<int>();

        // Neighbour indices wrap around the list. With 6 cars and currentIndex 0, the slots hold
        // 4, 5, 0, 1, 2; with fewer than five cars some models repeat.
        int nextC1Index = currentIndex + 1 >= carUnlockItems.Count ? 0 : currentIndex + 1;
        int nextC2Index = nextC1Index + 1 >= carUnlockItems.Count ? 0 : nextC1Index + 1;

        int lastC1Idex = (currentIndex - 1 < 0) ? (carUnlockItems.Count - 1) : (currentIndex - 1);
        int lastC2Index = (lastC1Idex - 1 < 0) ? (carUnlockItems.Count - 1) : (lastC1Idex - 1);

        indexs.Add(lastC2Index);
        indexs.Add(lastC1Idex);
        indexs.Add(currentIndex);
        indexs.Add(nextC1Index);
        indexs.Add(nextC2Index);
        // Puts back the container that the previous slide moved sideways.
        carContentObj.transform.localPosition = new Vector3(0,50,-99);

        for (int i = 0; i < indexs.Count; i++)
        {
            CarUnlockItem item = carUnlockItems[indexs[i]];

            GameObject carObj = Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/Game/CarModel_" + item.id));

            // Body, eyes and tail go under a new carInner child. The spin and the 180-degree
            // facing then apply to carInner, while the outer object keeps its -33 degree tilt. The
            // prefab must contain those three children.
            GameObject inner = new GameObject();
            inner.name = "carInner";
            inner.transform.parent = carObj.transform;
            inner.transform.localPosition = Vector3.zero;
            carObj.transform.Find("Car_body").parent = inner.transform;
            carObj.transform.Find("Car_Eyes").parent = inner.transform;
            carObj.transform.Find("Car_Tail").parent = inner.transform;

            inner.transform.localRotation = Quaternion.Euler(0, 180, 0);
            carObj.transform.parent = carContentObj.transform;
            // Slot 2 gets the enlarged scale, the edge slots 0 and 4 get 0, and the rest get
            // carScale.
            float scale = (i == 2) ? (carScale * carMidScale) : ((i == 0 || i == 4) ? 0 : carScale);
            carObj.transform.localScale = new Vector3(scale, scale, scale);
            // Slots are spaced by (ScreenWidth - padding) / 4. With 800 and 40 that is 190, giving
            // x = -380, -190, 0, 190, 380.
            carObj.transform.localPosition = new Vector3((i * (ScreenWidth - padding) / 4) - ((ScreenWidth - padding) / 2), 0, 0);
            carObj.transform.localRotation = Quaternion.Euler(-33, 0, 0);

            // Only the centre car shows its glow, shrunk to 0.6.
            if (i == 2)
            {
                Transform glow = inner.transform.Find("Car_body/Car_Glow");
                if (glow != null)
                {
                    glow.gameObject.SetActive(true);
                    glow.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
                }
            }
            else
            {
                Transform glow = inner.transform.Find("Car_body/Car_Glow");
                if (glow != null)
                {
                    glow.gameObject.SetActive(false);
                }
            }

            cars.Add(carObj);
        }
        leftBtnObj.GetComponent<Button>().enabled = true;
        rightBtnObj.GetComponent<Button>().enabled = true;
        UpdateUnlockBtn();
        // The rebuild is done, so a drag may start a new slide.
        willDragScroll = false;
    }

    void UpdateUnlockBtn()
    {
        // Restores the shared button defaults (enabled, text offset for the icon, icon visible)
        // before the branches below change them.
        unlockObj.GetComponent<Button>().enabled = true;
        unlockTextObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(20, 22, 0);
        unlockIconObj.SetActive(true);

        CarUnlockItem item = carUnlockItems[currentIndex];
        detailObj.GetComponent<Text>().text = item.statement;
        if (item.id == SaveManager.Instance.playerCarID)
        {
            UpdateState2Useed();
        }
        else
        {
            // Unlocked ids are kept as one comma-separated string in SaveManager and are compared
            // as text.
            List<string> unlockCars = new List<string>(SaveManager.Instance.playerUnlockCar.Split(','));
            bool has = unlockCars.Contains(item.id + "");
            // Type 1 is bought with coins. The price is shown, and the button is enabled only if
            // the balance covers it, e.g. 300 coins against a 250 price.
            if (!has && item.unlocktype == 1)
            {
                unlockTextObj.GetComponent<Text>().text = item.condition + "";
                unlockIconObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Common/jinbi");
                unlockObj.GetComponent<Button>().enabled = (SaveManager.Instance.coinCount >= item.condition);
            }
            else if (item.unlocktype == 2 && SaveManager.Instance.playerLevel < CarLevelItem.GetCarLevel(item.condition).id)
            {
                // Type 2 is gated by player level, not by the unlock list. While playerLevel is
                // below the id of the level looked up from condition, the level's grade and rank
                // icon are shown and the button stays disabled.
                CarLevelItem level = CarLevelItem.GetCarLevel(item.condition);
                unlockTextObj.GetComponent<Text>().text = level.grade;
                unlockIconObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Wating/ranklevel_" + level.icon);
                unlockObj.GetComponent<Button>().enabled = false;
            }
            else if (!has && item.unlocktype == 3)
            {
                // Type 3, not yet owned: the label reads Free with a play icon. The button stays
                // enabled, and UnlockAction turns the press into a reward video.
                unlockTextObj.GetComponent<Text>().text = "Free";
                unlockIconObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Common/play_icon");
            }
            else
            {
             // Owned cars, and level-gated cars the player has reached, are offered as Select.
             UpdateState2Use() ;
            }
        }
        // The button sprite follows the enabled state, including after UpdateState2Use, which
        // leaves the button enabled.
        if (unlockObj.GetComponent<Button>().enabled)
        {
            unlockObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Common/common_btn_nor");
        }
        else
        {
            unlockObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Common/common_btn_dis");
        }
    }

    void UpdateState2Use()
    {
        unlockTextObj.GetComponent<Text>().text = "Select";
        unlockTextObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 22, 0);
        unlockIconObj.SetActive(false);
        unlockObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Common/common_btn_nor");
        detailObj.GetComponent<Text>().text = "";
    }

    /// <summary>
    /// Also used right after a purchase or a reward unlock, because the new car becomes the
    /// player's car at that moment.
    /// </summary>
    void UpdateState2Useed()  
    {
        unlockTextObj.GetComponent<Text>().text = "Selected";
        unlockTextObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 22, 0);
        unlockIconObj.SetActive(false);
        unlockObj.GetComponent<Button>().enabled = false;
        detailObj.GetComponent<Text>().text = "";
        unlockObj.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Common/common_btn_dis");
    }

    public void LeftAction()
    {
        {
            // Stops any tween on the inner model and faces it forward again before it leaves the
            // centre.
            Transform obj = cars[2].transform.Find("carInner");
            obj.DOKill(false);
            obj.localRotation = Quaternion.Euler(0, 180, 0);
            Transform glow = obj.transform.Find("Car_body/Car_Glow");
            if (glow != null)
            {
                glow.gameObject.SetActive(false);
            }
        }
             
        // Moving the container right by one slot (190 with the defaults) brings slot 1 to the
        // centre. Slot 1 grows to the centre scale, slot 0 grows in from 0, and slot 3 shrinks
        // away.
        carContentObj.transform.DOLocalMoveX((ScreenWidth - padding) / 4, 0.5f);
        cars[3].transform.DOScale(0, 0.5f);
        cars[2].transform.DOScale(carScale, 0.5f);
        cars[1].transform.DOScale(carScale * carMidScale, 0.5f);
        cars[0].transform.DOScale(carScale, 0.5f);
        // The index wraps from 0 to the last car.
        currentIndex--;
        if (currentIndex<0)
        {
            currentIndex = carUnlockItems.Count - 1;
        }
        leftBtnObj.GetComponent<Button>().enabled = false;
        rightBtnObj.GetComponent<Button>().enabled = false;
        unlockObj.GetComponent<Button>().enabled = false;

        willDragScroll = true;
        // Rebuilds just after the 0.5 s tweens end, so the new row takes the same screen spots as
        // the moved one.
        Invoke("UpdateCars", 0.6f);
    }

    public void RightAction()
    {
        {
            Transform obj = cars[2].transform.Find("carInner");
            obj.DOKill(false);
            obj.localRotation = Quaternion.Euler(0, 180, 0);
            Transform glow = obj.transform.Find("Car_body/Car_Glow");
            if (glow != null)
            {
                glow.gameObject.SetActive(false);
            }
        }
        // Mirror of LeftAction: the row moves left one slot, slot 3 becomes the centre and slot 4
        // grows in.
        carContentObj.transform.DOLocalMoveX(-(ScreenWidth - padding) / 4, 0.5f);
        cars[1].transform.DOScale(0, 0.5f);
        cars[2].transform.DOScale(carScale, 0.5f);
        cars[3].transform.DOScale(carScale * carMidScale, 0.5f);
        cars[4].transform.DOScale(carScale, 0.5f);
        currentIndex++;
        if (currentIndex == carUnlockItems.Count)
        {
            currentIndex = 0;
        }
        leftBtnObj.GetComponent<Button>().enabled = false;
        rightBtnObj.GetComponent<Button>().enabled = false;
        unlockObj.GetComponent<Button>().enabled = false;
        willDragScroll = true;
        Invoke("UpdateCars", 0.6f);

    }

    public void UnlockAction()
    {
        // Acts only when the centred car is not already the player's car; the branches match those
        // of UpdateUnlockBtn.
        CarUnlockItem item = carUnlockItems[currentIndex];
        if (item.id != SaveManager.Instance.playerCarID)
        {
            List<string> unlockCars = new List<string>(SaveManager.Instance.playerUnlockCar.Split(','));
            bool has = unlockCars.Contains(item.id + "");
            if (!has && item.unlocktype == 1)
            {
                // There is no balance check here, because UpdateUnlockBtn disables the button when
                // coins are short.
                int coin = SaveManager.Instance.coinCount - item.condition;
                SaveManager.Instance.SaveCoinCount(coin);
                List<string> cars = new List<string>(SaveManager.Instance.playerUnlockCar.Split(','));
                cars.Add(item.id + "");
                SaveManager.Instance.SavePlayerUnlockCar(string.Join(",", cars.ToArray()));

                if (mScoreSequence != null)
                {
                    mScoreSequence.Kill();
                }
                mScoreSequence = DOTween.Sequence();
                mScoreSequence.SetAutoKill(false);


                // Counts the coin label down from the old balance (coin + price) to the new one
                // over 0.6 s, flooring each step.
                mScoreSequence.Append(DOTween.To(value =>
                {

                    UpdateCoin((int)Mathf.Floor(value));

                }, coin + item.condition, coin, 0.6f));

                UseCar(item.id);
                UpdateState2Useed();
            }
            else if ((has || item.unlocktype != 3))
            {
                // Owned cars, and any car not of type 3, are chosen directly, and then the view is
                // toggled through UIManager.
                UseCar(item.id);
                UIManager.Instance.TogglePickCarView();
            }
            else
            {
                // Unowned type 3 cars unlock only from the reward video callback.
                RewardVideo.Show(RewardUnlock);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press anywhere on this panel hands off to UIManager.TogglePickCarView.
        UIManager.Instance.TogglePickCarView();
    }

    /// <summary>
    /// Set while a slide runs or once a drag has triggered one, and cleared only by UpdateCars, so
    /// one drag moves at most one slot.
    /// </summary>
    bool willDragScroll = false;
    Vector3 startPoint;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (willDragScroll)
        {
            return;
        }
        startPoint = PositionWithEventData(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (willDragScroll)
        {
            return;
        }
        Vector3 point = PositionWithEventData(eventData);
        // A drag counts once the pointer has moved more than about 1.22 world units (squared
        // distance 1.5). Dragging left shows the next car, and dragging right shows the previous
        // one.
        if ((point - startPoint).sqrMagnitude > 1.5f)
        {
            willDragScroll = true;
            if (point.x < startPoint.x)
            {
                RightAction();
            }
            else
            {
                LeftAction();
            }
            startPoint = point;
        }

    }

    private int SortCar(CarUnlockItem item1, CarUnlockItem item2)
    {
        return item1.sort.CompareTo(item2.sort);
    }

    /// <summary>
    /// Maps the pointer's screen position to a world point on the plane of the RectTransform under
    /// the pointer. It returns Vector3.zero when the pointer is over nothing with a RectTransform.
    /// </summary>
    private Vector3 PositionWithEventData(PointerEventData eventData)
    {
        RectTransform rectTransform = null;
        if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
        {
            rectTransform = eventData.pointerEnter.transform as RectTransform;
        }
        else
        {
            return Vector3.zero;
        }
        Vector3 worldPoint = new Vector3();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out worldPoint);
        return worldPoint;
    }

    /// <summary>
    /// Saves the chosen id first, then asks GameManager to swap the player's model.
    /// </summary>
    private void UseCar(int carID)
    {
        SaveManager.Instance.SavePlayerCarID(carID);
        GameManager.Instance.ChangePalyerCarModel();
    }

    /// <summary>
    /// Reward video callback: adds the centred car at callback time to the unlock list, selects it,
    /// and shows it as Selected.
    /// </summary>
    private void RewardUnlock()
    {
        CarUnlockItem item = carUnlockItems[currentIndex];
        List<string> cars = new List<string>(SaveManager.Instance.playerUnlockCar.Split(','));
        cars.Add(item.id + "");
        SaveManager.Instance.SavePlayerUnlockCar(string.Join(",", cars.ToArray()));

        UseCar(item.id);
        UpdateState2Useed();
    }
}
