/* Stand-in for the camera code tracker's native library (zapparTexturePtr): it keeps what the game hands it and, when
   the camera stand-in sees a code, sends the detection message to the named object the way the real one calls
   UnitySendMessage. There is no camera image: the texture calls do nothing. */
#include <stdio.h>
#include <string.h>

typedef void (*SendMessageFn)(const char *objectName, const char *methodName, const char *message);

static SendMessageFn sendMessage;
static char objectName[256];
static char callbackName[256];
static int initialized;
static int tracking;
static const int previewWidth = 640;
static const int previewHeight = 480;

/* Set by the managed side: stands for the engine's UnitySendMessage. */
void RegisterSendMessage(SendMessageFn fn)
{
    sendMessage = fn;
}

void InitializeZappar(int width, int height, void *textureID, const char *gameObjectName, const char *gameObjectCallback,
                      int isMetal, int withCamera)
{
    snprintf(objectName, sizeof objectName, "%s", gameObjectName);
    snprintf(callbackName, sizeof callbackName, "%s", gameObjectCallback);
    initialized = 1;
}

void UpdateUnityTexture(void *textureID)
{
}

void CleanUpUnityTexture(void)
{
    initialized = 0;
    tracking = 0;
}

void StartCameraTracking(int whichCamera)
{
    tracking = 1;
}

void StopCameraTracking(void)
{
    tracking = 0;
}

/* The message is sent the same way in every orientation. */
void UpdateCameraOrientation(int newOrientation)
{
}

/* The camera sees CODE square in the middle of the preview. Sends "id~value~pose(2x3)~previewWidth~previewHeight"
   (integers only) and answers 1, or answers 0 when nothing is tracking. */
int SeeCode(const char *code)
{
    char message[512];
    const int halfSize = previewHeight / 4;
    if (!initialized || !tracking || sendMessage == NULL)
    {
        return 0;
    }
    snprintf(message, sizeof message, "0~%s~%d~0~0~0~%d~0~%d~%d", code, halfSize, halfSize, previewWidth, previewHeight);
    sendMessage(objectName, callbackName, message);
    return 1;
}
