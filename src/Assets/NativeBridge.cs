/*
 * Two routes to native device features. IOSLibraryBridge imports C functions from "__Internal",
 * which means they are resolved from the app binary itself rather than from a separate library,
 * and gives each a public static wrapper that passes its argument and result through unchanged.
 * NativeBridge is a MonoBehaviour whose static methods send vibration and country-code requests to
 * TestAndroidBridge. If that Android call throws, GetCountryCode returns 1 instead. Its ISIphoneX
 * returns false; the height-based check is in TestIOSBridge.
 */
using UnityEngine;

public class IOSLibraryBridge
{
    /// <summary>
    /// Each entry point must be linked into the built player under exactly this name. If the symbol
    /// is absent, the call fails at runtime when first invoked.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern bool u3d_getBool1(bool _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern bool u3d_getBool2(bool _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern int u3d_getInt(int _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern long u3d_getLong(long _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern float u3d_getFloat(float _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern double u3d_getDouble(double _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern string u3d_getString(string _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void u3d_packageJosn();
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void u3d_parseJson(string _input);
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern float getTopBarHeight();
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void u3d_virbrate(int milliseconds);

    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern int u3d_getCountryCode();

    public static bool getBool1(bool _input)
    {
        return u3d_getBool1(_input);
    }
    public static bool getBool2(bool _input)
    {
        return u3d_getBool2(_input);
    }
    public static int getInt(int _input)
    {
        return u3d_getInt(_input);
    }
    public static long getLong(long _input)
    {
        return u3d_getLong(_input);
    }
    public static float getFloat(float _input)
    {
        return u3d_getFloat(_input);
    }
    public static double getDouble(double _input)
    {
        return u3d_getDouble(_input);
    }
    public static string getString(string _input)
    {
        return u3d_getString(_input);
    }
    public static void packageJson(){
        u3d_packageJosn();
    }
    public static void parseJson(string _input){
        u3d_parseJson(_input);
    }

    /// <summary>
    /// Returns the native top bar height; TestIOSBridge.ISIphoneX treats a value above 20 as a
    /// notched device.
    /// </summary>
    public static float getHeight()
    {
        return getTopBarHeight();
    }
    public static void vibrate(int milliseconds){
        u3d_virbrate(milliseconds);
    }

    public static int getCountryCode(){
        return u3d_getCountryCode();
    }
};

public class NativeBridge : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static void Virbration(int milliseconds){
        TestAndroidBridge.AndroidVirbration(milliseconds);
    }

    /// <summary>
    /// The initial 0 is always overwritten. If the Android call throws, the result is 1. That
    /// happens when the Java class is unavailable or the returned text is not an integer.
    /// </summary>
    public static int GetCountryCode(){
        int result = 0;
        try{
            result = TestAndroidBridge.getCountryZipCode();
        }catch{
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Returns false on every device; nothing is queried here.
    /// </summary>
    public static bool ISIphoneX(){
        return false;
    }
}
