/*
 * Shows a revive countdown with the killer's name and destroys its own object when the count ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ReviveTimeUI : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        leftTime = GameConfig.revivingTime;
        // Displays leftTime - 1. With revivingTime 5 the label reads 4, 3, 2, 1 for one second
        // each, and the object is destroyed when leftTime reaches 1, so 0 never shows.
        timeObj.GetComponent<Text>().text = (leftTime - 1)+ "";
        killerObj.GetComponent<Text>().text = GameManager.Instance.GetKillerName();
    }
       
    float timeOff = 0;

    int leftTime = 0;

    // Update is called once per frame
    void Update()
    {

        timeOff += Time.deltaTime;

        if (timeOff >= 1)
        {
            leftTime -= 1;
            if (leftTime == 1)
            {
                Destroy(gameObject);
                return;
            }
            // Resetting to 0 drops any time beyond the full second.
            timeOff = 0;
            timeObj.GetComponent<Text>().text = (leftTime-1)+ "";
            Sequence s = DOTween.Sequence();
            s.Append(timeObj.transform.DOScale(new Vector3(2,2,1), 0.1f));
            s.Append(timeObj.transform.DOScale(new Vector3(1, 1, 1), 0.4f).SetEase(Ease.OutQuart));
         }
    }

    public GameObject timeObj;

    public GameObject killerObj;
}
