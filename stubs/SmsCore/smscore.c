/*
 * A plain stand-in for the native SMS core (SmsCore.dll). The real core emulates the Sega Master
 * System and draws with Direct3D, plays with DirectSound and reads DirectInput; this one does none
 * of that. It keeps what QuaroLor hands it, answers success, and lets one call of enter() stand for
 * one frame by waiting about 1/60 s, so the emulation loop does not spin.
 *
 * Input: the SMS controllers that QuaroLor's settings name, with these device ids
 *   1 Joypad on Port1, 2 Joypad on Port2, 3 Lightgun on Port1, 4 Lightgun on Port2,
 *   5 Pause on port System; 0 is left for "none".
 * It reads no host keyboard. captureReady starts a capture of one object, and the first pollInput
 * ends it and maps the object to the key code (device id << 8) | (object id + 1), for example
 * 0x0101 for Up on the Port1 joypad.
 * Exports use cdecl. A C# bool argument arrives as a 4-byte int, a bool result is one byte.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#ifdef _WIN32
#include <windows.h>
#define EXPORT __declspec(dllexport)
#define CALL __cdecl
#else
#include <unistd.h>
#define EXPORT __attribute__((visibility("default")))
#define CALL
#endif

#define DEVICES 5
#define MAX_OBJECTS 6

enum { PORT_SYSTEM, PORT_1, PORT_2 };

struct device {
	const char *name;
	int port;
	const char *objects[MAX_OBJECTS];
	uint32_t map[MAX_OBJECTS];
};

#define JOYPAD { "Up", "Down", "Left", "Right", "A", "B" }
#define LIGHTGUN { "X-Axis", "Y-Axis", "Trigger" }

static struct device devices[DEVICES] = {
	{ "Joypad", PORT_1, JOYPAD }, { "Joypad", PORT_2, JOYPAD },
	{ "Lightgun", PORT_1, LIGHTGUN }, { "Lightgun", PORT_2, LIGHTGUN },
	{ "Pause", PORT_SYSTEM, { "Pause" } }
};
static uint32_t port_device[3];

static struct {
	void *hwnd;
	uint8_t *rom, *sram, *slot_a_rom;
	uint32_t rom_size, sram_size, slot_a_rom_size;
	int type, region;
	uint32_t unit;
	void *video_hwnd;
	int width, height, vsync, fullscreen;
	int audio_active, audio_playing;
	uint32_t speed, frequency, volume;
	int contrast, gamma, brightness, filter, ntsc_cable, ntsc_merge, hw_filter;
	int counter, scanlines;
	uint32_t scanline_intensity;
	int powered;
	uint64_t frames;
} core;

static struct {
	int active;
	uint32_t device, object;
} capture;

static struct device *find_device(uint32_t id)
{
	return id >= 1 && id <= DEVICES ? &devices[id - 1] : NULL;
}

static int object_count(const struct device *d)
{
	int n = 0;
	while (n < MAX_OBJECTS && d->objects[n] != NULL)
		n++;
	return n;
}

static int valid_object(const struct device *d, uint32_t object)
{
	return d != NULL && object < (uint32_t)object_count(d);
}

EXPORT void CALL setHwnd(void *wih) { core.hwnd = wih; }
EXPORT void CALL clearVideo(void) { core.video_hwnd = NULL; }
EXPORT void CALL clearAudio(void) { core.audio_playing = 0; }
EXPORT void CALL pauseAudio(void) { core.audio_playing = 0; }
EXPORT void CALL playAudio(void) { core.audio_playing = core.audio_active; }
EXPORT void CALL test(void) { }
EXPORT void CALL power(void) { core.powered = 1; core.frames = 0; }
EXPORT void CALL reset(void) { core.frames = 0; }

EXPORT void CALL enter(void)
{
	core.frames++;
#ifdef _WIN32
	Sleep(16);
#else
	usleep(16667);
#endif
}

EXPORT void CALL setCartMemory(uint8_t *rom, uint32_t romSize, uint8_t *sram, uint32_t sramSize,
	uint8_t *slotArom, uint32_t slotAromSize)
{
	core.rom = rom; core.rom_size = romSize;
	core.sram = sram; core.sram_size = sramSize;
	core.slot_a_rom = slotArom; core.slot_a_rom_size = slotAromSize;
}

EXPORT void CALL map(int type, int region, uint32_t unit)
{
	core.type = type; core.region = region; core.unit = unit;
}

EXPORT uint8_t CALL initVideo(void *wih, int width, int height, int vsync, int fullscreen)
{
	core.video_hwnd = wih; core.width = width; core.height = height;
	core.vsync = vsync; core.fullscreen = fullscreen;
	return 1;
}

EXPORT uint8_t CALL initSound(int audio_active, uint32_t speed, uint32_t frequency, uint32_t volume)
{
	core.audio_active = core.audio_playing = audio_active;
	core.speed = speed; core.frequency = frequency; core.volume = volume;
	return 1;
}

EXPORT void CALL updateColor(int contrast, int gamma, int brightness, int filter_type,
	int ntsc_filter_cable, int ntsc_filter_merge)
{
	core.contrast = contrast; core.gamma = gamma; core.brightness = brightness;
	core.filter = filter_type; core.ntsc_cable = ntsc_filter_cable; core.ntsc_merge = ntsc_filter_merge;
}

EXPORT void CALL setHWFilter(int filter) { core.hw_filter = filter; }
EXPORT void CALL setCounter(int state) { core.counter = state; }

EXPORT void CALL setScanlines(int state, uint32_t intensity)
{
	core.scanlines = state; core.scanline_intensity = intensity;
}

EXPORT uint8_t CALL initInput(void) { return 1; }

EXPORT uint32_t CALL getInputDeviceIdList(uint8_t *list)
{
	uint32_t i;
	for (i = 0; i < DEVICES; i++)
		list[i] = (uint8_t)(i + 1);
	return DEVICES;
}

EXPORT void CALL getInputDeviceName(uint32_t deviceId, char *name)
{
	struct device *d = find_device(deviceId);
	snprintf(name, 30, "%s", d != NULL ? d->name : "");
}

EXPORT int CALL getInputDevicePort(uint32_t deviceId)
{
	struct device *d = find_device(deviceId);
	return d != NULL ? d->port : PORT_SYSTEM;
}

EXPORT uint32_t CALL getInputDeviceObjectIdList(uint32_t deviceId, uint8_t *list)
{
	struct device *d = find_device(deviceId);
	int i, n = d != NULL ? object_count(d) : 0;
	for (i = 0; i < n; i++)
		list[i] = (uint8_t)i;
	return (uint32_t)n;
}

EXPORT void CALL getInputDeviceObjectEntry(uint32_t deviceId, uint32_t iobjectId, char *entry)
{
	struct device *d = find_device(deviceId);
	if (!valid_object(d, iobjectId)) {
		snprintf(entry, 70, "||");
		return;
	}
	snprintf(entry, 70, "%s|%s|0x%04X", d->objects[iobjectId],
		d->map[iobjectId] != 0 ? "Keyboard" : "", (unsigned)d->map[iobjectId]);
}

EXPORT void CALL updateInputMap(uint32_t deviceId, uint32_t iobjectId, uint32_t element)
{
	struct device *d = find_device(deviceId);
	if (valid_object(d, iobjectId))
		d->map[iobjectId] = element;
}

EXPORT uint32_t CALL readInputMap(uint32_t deviceId, uint32_t iobjectId)
{
	struct device *d = find_device(deviceId);
	return valid_object(d, iobjectId) ? d->map[iobjectId] : 0;
}

EXPORT void CALL unmapInput(uint32_t deviceId)
{
	struct device *d = find_device(deviceId);
	if (d != NULL)
		memset(d->map, 0, sizeof(d->map));
}

EXPORT void CALL setInputPort(int port, uint32_t deviceId)
{
	if (port >= PORT_SYSTEM && port <= PORT_2)
		port_device[port] = deviceId;
}

EXPORT void CALL captureReady(uint32_t deviceId, uint32_t iobjectId)
{
	capture.active = valid_object(find_device(deviceId), iobjectId);
	capture.device = deviceId;
	capture.object = iobjectId;
}

EXPORT uint8_t CALL isInputCapturing(void) { return (uint8_t)capture.active; }
EXPORT void CALL endInputCapturing(void) { capture.active = 0; }

EXPORT void CALL pollInput(void)
{
	if (!capture.active)
		return;
	updateInputMap(capture.device, capture.object, (capture.device << 8) | (capture.object + 1));
	capture.active = 0;
}
