/* Stand-in for the game's iOS plug-in, which Unity links into the app and the scripts reach through
   DllImport("__Internal") (IOSLibraryBridge). Built by stubs/Stubs.csproj with the machine's cc; the host
   maps "__Internal" to it and sets the country code that the phone reports. */
#include <stdio.h>

static int countryCode = 1;

void stub_setCountryCode(int code)
{
    countryCode = code;
}

int u3d_getCountryCode(void)
{
    printf("[ios] getCountryCode -> %d\n", countryCode);
    fflush(stdout);
    return countryCode;
}

void u3d_virbrate(int milliseconds)
{
    printf("[ios] vibrate %d ms\n", milliseconds);
    fflush(stdout);
}

/* the status bar of a phone without a notch */
float getTopBarHeight(void)
{
    printf("[ios] getTopBarHeight -> 20\n");
    fflush(stdout);
    return 20;
}
