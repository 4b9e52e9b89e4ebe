/*
 * Passes vibration, country-code and top-bar-height requests to IOSLibraryBridge, reporting a
 * notched iPhone when the height exceeds 20.
 */
using UnityEngine;
public class TestIOSBridge : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public static void IOSVirbration(int milliseconds){
        IOSLibraryBridge.vibrate(milliseconds);
    }

    public static int getCountryZipCode(){
        return  IOSLibraryBridge.getCountryCode();
    }

    public static bool ISIphoneX(){
        return IOSLibraryBridge.getHeight() > 20;
    }
}
