/*
 * Static helpers that each create a Java MainActivity object through Unity's Android JNI wrapper,
 * call one method on it, and dispose it when the method ends. They work only where that Java class
 * exists.
 */
using UnityEngine;
public class TestAndroidBridge : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static void callAndroid(){
        using AndroidJavaObject jo = new AndroidJavaObject("bumperbattle.io.game.MainActivity");
    string str = jo.Call<string>("test");
    Debug.Log("callAndroid:::" + str);
    }

    public static int getCountryZipCode(){
        using AndroidJavaObject jo = new AndroidJavaObject("bumperbattle.io.game.MainActivity");
    string str = jo.Call<string>("getCountryZipCode");
    
    // int.Parse throws on null or non-numeric text; NativeBridge.GetCountryCode catches this and
    // returns 1.
    return int.Parse(str);
    }

    public static void androidNotification(int time, string title,string content, bool repeat){
        using AndroidJavaObject jo = new AndroidJavaObject("bumperbattle.io.game.MainActivity");
        // Java arguments go in the order repeat, time, title, content, which differs from this
        // method's parameter order.
        jo.Call("setReminder",repeat,time,title,content);
    }

    public static void AndroidVirbration(int milliseconds){
        using AndroidJavaObject jo = new AndroidJavaObject("bumperbattle.io.game.MainActivity");
        jo.Call("Vibrate",milliseconds);
    }

    public static string AndroidData(){
        using AndroidJavaObject jo = new AndroidJavaObject("bumperbattle.io.game.MainActivity");
        return jo.Call<string>("showSystemParameter");
    }
}
