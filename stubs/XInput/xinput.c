/* Stand-in for xinput1_3.dll (XInput gamepad): reports pad 0 from the text file named by the
   environment variable ROCKETRACER_PAD, "buttons thumbLX thumbLY" as decimal ints (XInput button
   bits and stick range), re-read at every call. No variable, no file or unreadable: not connected.
   Build: gcc -shared -fPIC -o libxinput1_3.so xinput.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_DEVICE_NOT_CONNECTED 1167

typedef struct {
	unsigned short wButtons;
	unsigned char bLeftTrigger;
	unsigned char bRightTrigger;
	short sThumbLX;
	short sThumbLY;
	short sThumbRX;
	short sThumbRY;
} XINPUT_GAMEPAD;

typedef struct {
	unsigned int dwPacketNumber;
	XINPUT_GAMEPAD Gamepad;
} XINPUT_STATE;

static unsigned int packetNumber = 0;

static short ToThumb(int value)
{
	if (value > 32767)
		return 32767;
	if (value < -32768)
		return -32768;
	return (short)value;
}

unsigned int XInputGetState(unsigned int dwUserIndex, XINPUT_STATE *pState)
{
	const char *filename = getenv("ROCKETRACER_PAD");
	FILE *file;
	int buttons, thumbLX, thumbLY, count;

	memset(pState, 0, sizeof(XINPUT_STATE));
	if (dwUserIndex != 0 || filename == NULL)
		return ERROR_DEVICE_NOT_CONNECTED;
	file = fopen(filename, "r");
	if (file == NULL)
		return ERROR_DEVICE_NOT_CONNECTED;
	count = fscanf(file, "%d %d %d", &buttons, &thumbLX, &thumbLY);
	fclose(file);
	if (count != 3)
		return ERROR_DEVICE_NOT_CONNECTED;

	pState->dwPacketNumber = ++packetNumber;
	pState->Gamepad.wButtons = (unsigned short)buttons;
	pState->Gamepad.sThumbLX = ToThumb(thumbLX);
	pState->Gamepad.sThumbLY = ToThumb(thumbLY);
	return 0;
}
