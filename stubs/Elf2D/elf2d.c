/*
 * Stand-in for the native Elf2D engine (Elf2D.dll), which can't be had here.
 * It renders and plays nothing: it logs what it is asked to draw and play, takes the
 * mouse and keyboard as lines on standard input, and runs the frame loop. Its network
 * part is real TCP. Built by gcc during the .NET build (Elf2D.Net.csproj).
 *
 * Input lines: "mouse X Y", "down NAME", "up NAME" (NAME is SPACE, ESCAPE or LEFT) and
 * "quit", which closes the window as the end of standard input does.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <stdarg.h>
#include <errno.h>
#include <time.h>
#include <poll.h>
#include <unistd.h>
#include <pthread.h>
#include <sys/socket.h>
#include <netinet/in.h>
#include <arpa/inet.h>

typedef void (*FrameCallback)(float deltaTime);
typedef void (*Callback)(void);

/* ---- System ---- */

static int windowWidth, windowHeight, windowed;
static char windowTitle[256];
static FrameCallback updateCallback, renderCallback;
static Callback initialiseCallback, shutdownCallback;
static FILE *logFile;
static char lastError[1024];

static void logLine(const char *format, ...)
{
	va_list arguments;
	if (!logFile)
	{
		return;
	}
	va_start(arguments, format);
	vfprintf(logFile, format, arguments);
	va_end(arguments);
	fputc('\n', logFile);
}

static void setError(const char *format, ...)
{
	va_list arguments;
	va_start(arguments, format);
	vsnprintf(lastError, sizeof(lastError), format, arguments);
	va_end(arguments);
	logLine("error %s", lastError);
}

void elfConfig_SetWindowParams(int width, int height, int isWindowed, const char *title)
{
	windowWidth = width;
	windowHeight = height;
	windowed = isWindowed;
	snprintf(windowTitle, sizeof(windowTitle), "%s", title);
}

void elfConfig_SetUpdateCallback(FrameCallback function) { updateCallback = function; }
void elfConfig_SetRenderCallback(FrameCallback function) { renderCallback = function; }
void elfConfig_SetInitialiseCallback(Callback function) { initialiseCallback = function; }
void elfConfig_SetShutdownCallback(Callback function) { shutdownCallback = function; }

void elfConfig_SetSystemLogMode(int mode, const char *fileName)
{
	if (logFile)
	{
		fclose(logFile);
	}
	logFile = fopen(fileName, "w");
	if (logFile)
	{
		setvbuf(logFile, NULL, _IOLBF, 0);
	}
}

int elfSystem_Initialise(void)
{
	logLine("window %dx%d %s \"%s\"", windowWidth, windowHeight, windowed ? "windowed" : "fullscreen", windowTitle);
	return 1;
}

/* The returned text is freed by the caller (the .NET marshaller frees it with free). */
char *elfSystem_GetLastError(void)
{
	return strdup(lastError);
}

/* ---- Input ---- */

#define KEYS 256
#define MOUSE_LEFT KEYS
static int down[KEYS + 1], pressed[KEYS + 1];
static int mouseX, mouseY;

static int inputIndex(const char *name)
{
	if (strcmp(name, "SPACE") == 0) return 0x20;
	if (strcmp(name, "ESCAPE") == 0) return 0x1B;
	if (strcmp(name, "LEFT") == 0) return MOUSE_LEFT;
	return -1;
}

/* Applies one input line at once; returns 0 for "quit". Exported for tests. */
int elfStub_applyInput(const char *line)
{
	char name[32];
	int index;
	if (strcmp(line, "quit") == 0)
	{
		logLine("input quit");
		return 0;
	}
	if (sscanf(line, "mouse %d %d", &mouseX, &mouseY) == 2)
	{
	}
	else if (sscanf(line, "down %31s", name) == 1 && (index = inputIndex(name)) >= 0)
	{
		pressed[index] = !down[index];
		down[index] = 1;
	}
	else if (sscanf(line, "up %31s", name) == 1 && (index = inputIndex(name)) >= 0)
	{
		down[index] = 0;
	}
	else
	{
		logLine("input ignored: %s", line);
		return 1;
	}
	logLine("input %s", line);
	return 1;
}

int elfKeyboard_isKeyDown(int key) { return key >= 0 && key < KEYS && down[key]; }
int elfKeyboard_isKeyPressed(int key) { return key >= 0 && key < KEYS && pressed[key]; }
int elfMouse_isButtonDown(int button) { return button == 0 && down[MOUSE_LEFT]; }

void elfMouse_getPos(int *x, int *y)
{
	*x = mouseX;
	*y = mouseY;
}

static char inputBuffer[4096];
static size_t inputLength;

/* Applies the lines waiting on standard input without blocking; returns 0 once it ends or says quit. */
static int readInput(void)
{
	struct pollfd input = { 0, POLLIN, 0 };
	int open = 1;
	memset(pressed, 0, sizeof(pressed));
	while (open && poll(&input, 1, 0) > 0)
	{
		char *line = inputBuffer, *end;
		ssize_t count = read(0, inputBuffer + inputLength, sizeof(inputBuffer) - 1 - inputLength);
		if (count <= 0)
		{
			return 0;
		}
		inputLength += count;
		inputBuffer[inputLength] = '\0';
		while (open && (end = strchr(line, '\n')) != NULL)
		{
			*end = '\0';
			open = elfStub_applyInput(line);
			line = end + 1;
		}
		inputLength -= line - inputBuffer;
		memmove(inputBuffer, line, inputLength);
	}
	return open;
}

static double now(void)
{
	struct timespec time;
	clock_gettime(CLOCK_MONOTONIC, &time);
	return time.tv_sec + time.tv_nsec / 1e9;
}

void elfSystem_Run(void)
{
	const double frameTime = 1.0 / 60.0;
	long frame = 0;
	int open = 1;
	double last = now();
	if (initialiseCallback)
	{
		initialiseCallback();
	}
	while (open)
	{
		double start = now(), left;
		float deltaTime = (float)(start - last);
		last = start;
		logLine("frame %ld", ++frame);
		open = readInput();
		if (updateCallback)
		{
			updateCallback(deltaTime);
		}
		if (renderCallback)
		{
			renderCallback(deltaTime);
		}
		left = start + frameTime - now();
		if (left > 0)
		{
			usleep((useconds_t)(left * 1e6));
		}
	}
}

void elfSystem_Shutdown(void)
{
	if (shutdownCallback)
	{
		shutdownCallback();
	}
	if (logFile)
	{
		fclose(logFile);
		logFile = NULL;
	}
}

/* ---- Textures and sound effects: tables of what was loaded, by id ---- */

#define RESOURCES 256
typedef struct
{
	int used;
	char name[256];
	unsigned width, height;
} Resource;

static Resource textures[RESOURCES], sounds[RESOURCES];

static int findResource(Resource *table, const char *name)
{
	int i;
	for (i = 0; i < RESOURCES; i++)
	{
		if (table[i].used && strcmp(table[i].name, name) == 0)
		{
			return i;
		}
	}
	return -1;
}

static int addResource(Resource *table, const char *name)
{
	int i = findResource(table, name);
	if (i < 0)
	{
		for (i = 0; i < RESOURCES && table[i].used; i++)
		{
		}
	}
	if (i == RESOURCES)
	{
		setError("No room for resource: %s", name);
		return -1;
	}
	table[i].used = 1;
	snprintf(table[i].name, sizeof(table[i].name), "%s", name);
	return i;
}

static int validResource(Resource *table, int id)
{
	return id >= 0 && id < RESOURCES && table[id].used;
}

/* Reads the first bytes of a file, with '\' taken as '/'; a missing or short file sets the error. */
static int readHeader(const char *fileName, unsigned char *header, size_t size)
{
	char path[1024], *c;
	size_t count = 0;
	FILE *file;
	snprintf(path, sizeof(path), "%s", fileName);
	for (c = path; *c; c++)
	{
		if (*c == '\\') *c = '/';
	}
	file = fopen(path, "rb");
	if (file)
	{
		count = fread(header, 1, size, file);
		fclose(file);
	}
	if (count < size)
	{
		setError("Failed to load file: %s", fileName);
		return 0;
	}
	return 1;
}

int elfTexture_Load(const char *id, const char *fileName)
{
	unsigned char header[18];
	int index;
	if (!readHeader(fileName, header, sizeof(header)) || (index = addResource(textures, id)) < 0)
	{
		return 0;
	}
	textures[index].width = header[12] | header[13] << 8;
	textures[index].height = header[14] | header[15] << 8;
	logLine("texture %s %ux%u %s", id, textures[index].width, textures[index].height, fileName);
	return 1;
}

int elfTexture_Create(const char *id, unsigned width, unsigned height)
{
	int index = addResource(textures, id);
	if (index < 0)
	{
		return 0;
	}
	textures[index].width = width;
	textures[index].height = height;
	logLine("texture %s %ux%u created", id, width, height);
	return 1;
}

int elfTexture_GetId(const char *id) { return findResource(textures, id); }

int elfTexture_GetSize(int id, unsigned *width, unsigned *height)
{
	if (!validResource(textures, id))
	{
		return 0;
	}
	*width = textures[id].width;
	*height = textures[id].height;
	return 1;
}

static int boundTexture = -1;

void elfTexture_Bind(int id, int wrapMode)
{
	boundTexture = validResource(textures, id) ? id : -1;
}

void elfTexture_Update(int id, const unsigned *data)
{
	if (validResource(textures, id))
	{
		logLine("texture %s updated", textures[id].name);
	}
}

void elfTexture_Unload(int id)
{
	if (validResource(textures, id))
	{
		textures[id].used = 0;
		if (boundTexture == id) boundTexture = -1;
	}
}

int elfSoundEffect_Load(const char *id, const char *fileName)
{
	unsigned char header[12];
	int index;
	if (!readHeader(fileName, header, sizeof(header)))
	{
		return 0;
	}
	if (memcmp(header, "RIFF", 4) != 0 || memcmp(header + 8, "WAVE", 4) != 0)
	{
		setError("Not a WAVE file: %s", fileName);
		return 0;
	}
	if ((index = addResource(sounds, id)) < 0)
	{
		return 0;
	}
	logLine("sound %s loaded %s", id, fileName);
	return 1;
}

int elfSoundEffect_GetId(const char *id) { return findResource(sounds, id); }

void elfSoundEffect_Fire(int id, float volume, float pan)
{
	if (validResource(sounds, id))
	{
		logLine("sound %s %g %g", sounds[id].name, volume, pan);
	}
}

void elfSoundEffect_Unload(int id)
{
	if (validResource(sounds, id))
	{
		sounds[id].used = 0;
	}
}

/* ---- Drawing: each call logs one line ---- */

static unsigned colour = 0xffffffff;
static float textureRegion[8], rotation;

static const char *boundName(void)
{
	return boundTexture >= 0 ? textures[boundTexture].name : "none";
}

static void rectangle(float *corners, float x, float y, float w, float h)
{
	float values[8] = { x, y, x + w, y, x + w, y + h, x, y + h };
	memcpy(corners, values, sizeof(values));
}

static void drawQuad(const float *corners, float offsetX, float offsetY)
{
	logLine("quad %s %08x %g %g %g %g %g %g %g %g", boundName(), colour,
		corners[0] + offsetX, corners[1] + offsetY, corners[2] + offsetX, corners[3] + offsetY,
		corners[4] + offsetX, corners[5] + offsetY, corners[6] + offsetX, corners[7] + offsetY);
}

void elfVideo_clear(unsigned clearColour) { logLine("clear %08x", clearColour); }
void elfVideo_enableBlending(int enable) { logLine("blending %s", enable ? "on" : "off"); }

void elfQuads_begin(void) { }
void elfQuads_end(void) { }
void elfQuads_setColour(unsigned quadColour) { colour = quadColour; }
void elfQuads_setTextureRegion(const float *coords) { memcpy(textureRegion, coords, sizeof(textureRegion)); }
void elfQuads_setTextureRegionPixels(const float *coords) { memcpy(textureRegion, coords, sizeof(textureRegion)); }
void elfQuads_setTextureRectangle(float *x, float *y, float *w, float *h) { rectangle(textureRegion, *x, *y, *w, *h); }
void elfQuads_setTextureRectanglePixels(float *x, float *y, float *w, float *h) { rectangle(textureRegion, *x, *y, *w, *h); }
void elfQuads_setShapeRotation(float *degrees) { rotation = *degrees * 3.14159265f / 180.0f; }
void elfQuads_setShapeRotationRad(float *radians) { rotation = *radians; }
void elfQuads_drawShape(const float *coords) { drawQuad(coords, 0.0f, 0.0f); }
void elfQuads_drawShapeOffset(float *x, float *y, const float *coords) { drawQuad(coords, *x, *y); }

void elfQuads_drawRectangle(float *x, float *y, float *w, float *h)
{
	float corners[8];
	rectangle(corners, *x, *y, *w, *h);
	drawQuad(corners, 0.0f, 0.0f);
}

void elfQuads_drawRectangleCentered(float *x, float *y, float *w, float *h)
{
	float corners[8];
	rectangle(corners, *x - *w / 2.0f, *y - *h / 2.0f, *w, *h);
	drawQuad(corners, 0.0f, 0.0f);
}

/* ---- Network: framed messages over TCP (a 4-byte length, a 2-byte message id, the bytes) ---- */

#define CLIENTS 64
#define TO_SERVER -2
#define TO_ALL -1

typedef void (*ClientCallback)(int clientId);
typedef void (*ServerReceiveCallback)(int clientId, unsigned short messageId);
typedef void (*ReceiveCallback)(unsigned short messageId);

typedef struct
{
	unsigned char *data;
	uint32_t length, capacity, position;
	unsigned short id;
} Buffer;

/* The message being written and the one being read belong to the calling thread. */
static __thread Buffer outgoing, incoming;
static __thread int sendTarget;

static pthread_mutex_t networkLock = PTHREAD_MUTEX_INITIALIZER;
static int listenSocket = -1, serverSocket = -1;
static int clientSockets[CLIENTS] = { [0 ... CLIENTS - 1] = -1 };
static ClientCallback onClientConnect, onClientDisconnect;
static ServerReceiveCallback onServerReceive;
static Callback onConnect, onDisconnect;
static ReceiveCallback onReceive;

static void reserve(Buffer *buffer, uint32_t length)
{
	if (length > buffer->capacity)
	{
		buffer->capacity = length * 2;
		buffer->data = realloc(buffer->data, buffer->capacity);
	}
}

static void beginMessage(int target, unsigned short id)
{
	sendTarget = target;
	outgoing.id = id;
	outgoing.length = 6;
	reserve(&outgoing, 6);
}

static void append(const void *data, int length)
{
	reserve(&outgoing, outgoing.length + length);
	memcpy(outgoing.data + outgoing.length, data, length);
	outgoing.length += length;
}

void elfMessage_writeFloat(const float *value) { append(value, 4); }
void elfMessage_writeInt(const int32_t *value) { append(value, 4); }
void elfMessage_writeShort(const int16_t *value) { append(value, 2); }
void elfMessage_writeBytes(const unsigned char *data, int length) { append(data, length); }

/* Takes the next bytes of the received message; past its end it gives zeros. */
static void take(void *data, int length)
{
	if (incoming.position + length <= incoming.length)
	{
		memcpy(data, incoming.data + incoming.position, length);
		incoming.position += length;
	}
	else
	{
		memset(data, 0, length);
		incoming.position = incoming.length;
	}
}

float elfMessage_readFloat(void) { float value; take(&value, 4); return value; }
int32_t elfMessage_readInt(void) { int32_t value; take(&value, 4); return value; }
int16_t elfMessage_readShort(void) { int16_t value; take(&value, 2); return value; }
unsigned char elfMessage_readByte(void) { unsigned char value; take(&value, 1); return value; }
void elfMessage_readBytes(unsigned char *data, int length) { take(data, length); }

/* Frames this thread's message and sends it; the caller holds networkLock. */
static void sendMessage(int socket)
{
	uint32_t length = outgoing.length - 6, sent = 0;
	memcpy(outgoing.data, &length, 4);
	memcpy(outgoing.data + 4, &outgoing.id, 2);
	while (sent < outgoing.length)
	{
		ssize_t count = send(socket, outgoing.data + sent, outgoing.length - sent, MSG_NOSIGNAL);
		if (count > 0) sent += count;
		else if (errno != EINTR) return;
	}
}

static int receiveAll(int socket, unsigned char *data, uint32_t length)
{
	uint32_t received = 0;
	while (received < length)
	{
		ssize_t count = recv(socket, data + received, length - received, 0);
		if (count > 0) received += count;
		else if (count == 0 || errno != EINTR) return 0;
	}
	return 1;
}

/* Reads the next framed message into this thread's incoming buffer; 0 when the connection ends. */
static int receiveMessage(int socket)
{
	unsigned char header[6];
	if (!receiveAll(socket, header, 6))
	{
		return 0;
	}
	memcpy(&incoming.length, header, 4);
	memcpy(&incoming.id, header + 4, 2);
	incoming.position = 0;
	reserve(&incoming, incoming.length);
	return receiveAll(socket, incoming.data, incoming.length);
}

static void *serveClient(void *argument)
{
	int id = (int)(intptr_t)argument, socket = clientSockets[id];
	while (receiveMessage(socket))
	{
		if (onServerReceive) onServerReceive(id, incoming.id);
	}
	pthread_mutex_lock(&networkLock);
	clientSockets[id] = -1;
	pthread_mutex_unlock(&networkLock);
	close(socket);
	if (onClientDisconnect) onClientDisconnect(id);
	return NULL;
}

static void *acceptClients(void *argument)
{
	int server = (int)(intptr_t)argument, socket;
	pthread_t thread;
	while ((socket = accept(server, NULL, NULL)) >= 0)
	{
		int id;
		pthread_mutex_lock(&networkLock);
		for (id = 0; id < CLIENTS && clientSockets[id] >= 0; id++)
		{
		}
		if (id < CLIENTS) clientSockets[id] = socket;
		pthread_mutex_unlock(&networkLock);
		if (id == CLIENTS)
		{
			close(socket);
			continue;
		}
		if (onClientConnect) onClientConnect(id);
		pthread_create(&thread, NULL, serveClient, (void *)(intptr_t)id);
		pthread_detach(thread);
	}
	return NULL;
}

static struct sockaddr_in address(unsigned short port, in_addr_t ip)
{
	struct sockaddr_in result;
	memset(&result, 0, sizeof(result));
	result.sin_family = AF_INET;
	result.sin_port = htons(port);
	result.sin_addr.s_addr = ip;
	return result;
}

int elfServer_start(unsigned short port)
{
	struct sockaddr_in local = address(port, htonl(INADDR_ANY));
	int server = socket(AF_INET, SOCK_STREAM, 0), one = 1;
	pthread_t thread;
	setsockopt(server, SOL_SOCKET, SO_REUSEADDR, &one, sizeof(one));
	if (bind(server, (struct sockaddr *)&local, sizeof(local)) < 0 || listen(server, 16) < 0)
	{
		close(server);
		setError("Failed to start the server on port %u", port);
		return 0;
	}
	listenSocket = server;
	pthread_create(&thread, NULL, acceptClients, (void *)(intptr_t)server);
	pthread_detach(thread);
	return 1;
}

void elfServer_forceDisconnectClient(int clientId)
{
	pthread_mutex_lock(&networkLock);
	if (clientId >= 0 && clientId < CLIENTS && clientSockets[clientId] >= 0)
	{
		shutdown(clientSockets[clientId], SHUT_RDWR);
	}
	pthread_mutex_unlock(&networkLock);
}

void elfServer_forceDisconnectAllClients(void)
{
	int id;
	for (id = 0; id < CLIENTS; id++)
	{
		elfServer_forceDisconnectClient(id);
	}
}

void elfServer_stop(void)
{
	if (listenSocket >= 0)
	{
		shutdown(listenSocket, SHUT_RDWR);
		close(listenSocket);
		listenSocket = -1;
	}
	elfServer_forceDisconnectAllClients();
}

void elfServer_beginSend(int clientId, unsigned short messageId) { beginMessage(clientId, messageId); }
void elfServer_beginSendToAll(unsigned short messageId) { beginMessage(TO_ALL, messageId); }

void elfServer_endSend(void)
{
	int id;
	pthread_mutex_lock(&networkLock);
	for (id = 0; id < CLIENTS; id++)
	{
		if (clientSockets[id] >= 0 && (sendTarget == TO_ALL || sendTarget == id))
		{
			sendMessage(clientSockets[id]);
		}
	}
	pthread_mutex_unlock(&networkLock);
}

void elfServer_setOnClientConnectCallback(ClientCallback function) { onClientConnect = function; }
void elfServer_setOnClientDisconnectCallback(ClientCallback function) { onClientDisconnect = function; }
void elfServer_setOnReceiveCallback(ServerReceiveCallback function) { onServerReceive = function; }

static void *receiveFromServer(void *argument)
{
	int socket = (int)(intptr_t)argument;
	while (receiveMessage(socket))
	{
		if (onReceive) onReceive(incoming.id);
	}
	pthread_mutex_lock(&networkLock);
	if (serverSocket == socket) serverSocket = -1;
	pthread_mutex_unlock(&networkLock);
	close(socket);
	if (onDisconnect) onDisconnect();
	return NULL;
}

int elfClient_connect(unsigned short port, const char *ip)
{
	struct sockaddr_in remote = address(port, inet_addr(ip));
	int client = socket(AF_INET, SOCK_STREAM, 0);
	pthread_t thread;
	if (connect(client, (struct sockaddr *)&remote, sizeof(remote)) < 0)
	{
		close(client);
		setError("Failed to connect to %s:%u", ip, port);
		return 0;
	}
	pthread_mutex_lock(&networkLock);
	serverSocket = client;
	pthread_mutex_unlock(&networkLock);
	if (onConnect) onConnect();
	pthread_create(&thread, NULL, receiveFromServer, (void *)(intptr_t)client);
	pthread_detach(thread);
	return 1;
}

void elfClient_disconnect(void)
{
	pthread_mutex_lock(&networkLock);
	if (serverSocket >= 0) shutdown(serverSocket, SHUT_RDWR);
	pthread_mutex_unlock(&networkLock);
}

void elfClient_beginSend(unsigned short messageId) { beginMessage(TO_SERVER, messageId); }

void elfClient_endSend(void)
{
	pthread_mutex_lock(&networkLock);
	if (serverSocket >= 0) sendMessage(serverSocket);
	pthread_mutex_unlock(&networkLock);
}

void elfClient_setOnConnectCallback(Callback function) { onConnect = function; }
void elfClient_setOnDisconnectCallback(Callback function) { onDisconnect = function; }
void elfClient_setOnReceiveCallback(ReceiveCallback function) { onReceive = function; }
