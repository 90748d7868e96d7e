/*
 * Stand-in for WINMM.DLL's mciSendString, the Windows multimedia device layer, for Mono on
 * Linux (mapped in src/App.config). It makes no sound: it reads each audio file's real length
 * through libsndfile and keeps each device's play clock, so that the program's own timing,
 * stopping and repeating run on it. The CD drive is the audio file named by the environment
 * variable DOKOBELL_CD; without it there is no disc. Each play and stop is told on stderr.
 */
#include <ctype.h>
#include <sndfile.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_FILE_NOT_FOUND 275
#define MCIERR_OUTOFRANGE 282
#define MCIERR_DUPLICATE_ALIAS 289
#define MAX_TOKENS 16
#define MAX_DEVICES 16

typedef struct {
	char alias[256];
	char path[4096];
	int cd;
	int playing;
	uint32_t length, from, end, pos;
	struct timespec started;
} Device;

static Device devices[MAX_DEVICES];

/* Length of an audio file in ms, or -1 when it cannot be read. */
static int64_t file_length(const char *path)
{
	SF_INFO info;
	SNDFILE *f;
	memset(&info, 0, sizeof info);
	if (!path || !(f = sf_open(path, SFM_READ, &info))) return -1;
	sf_close(f);
	return info.samplerate > 0 ? (int64_t)info.frames * 1000 / info.samplerate : -1;
}

static Device *find(const char *alias)
{
	int i;
	for (i = 0; i < MAX_DEVICES; i++)
		if (devices[i].alias[0] && strcasecmp(devices[i].alias, alias) == 0) return &devices[i];
	return NULL;
}

static uint32_t length(Device *d)
{
	int64_t n;
	/* The disc is read again at each query, so a changed disc shows. */
	if (d->cd) {
		snprintf(d->path, sizeof d->path, "%s", getenv("DOKOBELL_CD") ? getenv("DOKOBELL_CD") : "");
		n = file_length(d->path);
		d->length = n < 0 ? 0 : (uint32_t)n;
	}
	return d->length;
}

/* Position while playing is the start point plus the time since play, held at the end point. */
static uint32_t position(Device *d)
{
	struct timespec now;
	uint64_t p;
	if (d->playing) {
		clock_gettime(CLOCK_MONOTONIC, &now);
		p = d->from + (uint64_t)(now.tv_sec - d->started.tv_sec) * 1000
			+ (now.tv_nsec - d->started.tv_nsec) / 1000000;
		if (p >= d->end) {
			p = d->end;
			d->playing = 0;
		}
		d->pos = (uint32_t)p;
	}
	return d->pos;
}

/* Splits the command into words; a word in double quotes may hold spaces. */
static int tokenize(char *s, char **word)
{
	int n = 0;
	while (n < MAX_TOKENS) {
		while (isspace((unsigned char)*s)) s++;
		if (!*s) break;
		if (*s == '"') {
			word[n++] = ++s;
			while (*s && *s != '"') s++;
		} else {
			word[n++] = s;
			while (*s && !isspace((unsigned char)*s)) s++;
		}
		if (*s) *s++ = '\0';
	}
	return n;
}

static uint32_t open_device(char **word, int n)
{
	Device *d = NULL;
	const char *alias = NULL, *path;
	int i, cd = 0;
	int64_t len;
	for (i = 2; i + 1 < n; i++) {
		if (strcasecmp(word[i], "alias") == 0) alias = word[i + 1];
		if (strcasecmp(word[i], "type") == 0 && strcasecmp(word[i + 1], "cdaudio") == 0) cd = 1;
	}
	if (n < 2 || !alias) return MCIERR_UNRECOGNIZED_COMMAND;
	if (find(alias)) return MCIERR_DUPLICATE_ALIAS;
	cd = cd || strcasecmp(word[1], "cdaudio") == 0;
	path = cd ? getenv("DOKOBELL_CD") : word[1];
	len = file_length(path);
	if (len < 0) return MCIERR_FILE_NOT_FOUND;
	for (i = 0; i < MAX_DEVICES && !d; i++)
		if (!devices[i].alias[0]) d = &devices[i];
	if (!d) return MCIERR_INVALID_DEVICE_NAME;
	memset(d, 0, sizeof *d);
	snprintf(d->alias, sizeof d->alias, "%s", alias);
	snprintf(d->path, sizeof d->path, "%s", path);
	d->cd = cd;
	d->length = (uint32_t)len;
	return 0;
}

uint32_t mciSendString(const char *command, char *ret, uint32_t retLength, void *callback)
{
	char copy[8192], reply[64] = "";
	char *word[MAX_TOKENS];
	int n, i;
	uint32_t result = 0;
	Device *d;
	snprintf(copy, sizeof copy, "%s", command);
	n = tokenize(copy, word);
	if (n >= 1 && strcasecmp(word[0], "open") == 0) {
		result = open_device(word, n);
	} else if (n < 2) {
		result = MCIERR_UNRECOGNIZED_COMMAND;
	} else if (!(d = find(word[1]))) {
		result = MCIERR_INVALID_DEVICE_NAME;
	} else if (strcasecmp(word[0], "set") == 0) {
		result = 0;
	} else if (strcasecmp(word[0], "status") == 0 && n >= 3) {
		if (strcasecmp(word[2], "length") == 0) snprintf(reply, sizeof reply, "%u", length(d));
		else if (strcasecmp(word[2], "position") == 0) snprintf(reply, sizeof reply, "%u", position(d));
		else if (strcasecmp(word[2], "mode") == 0) position(d), snprintf(reply, sizeof reply, "%s", d->playing ? "playing" : "stopped");
		else result = MCIERR_UNRECOGNIZED_COMMAND;
	} else if (strcasecmp(word[0], "play") == 0) {
		uint32_t len = length(d), from = 0, end = len;
		for (i = 2; i + 1 < n; i++) {
			if (strcasecmp(word[i], "from") == 0) from = (uint32_t)strtoul(word[i + 1], NULL, 10);
			if (strcasecmp(word[i], "to") == 0) end = (uint32_t)strtoul(word[i + 1], NULL, 10);
		}
		if (from > len || end > len || end < from) {
			result = MCIERR_OUTOFRANGE;
		} else {
			d->from = d->pos = from;
			d->end = end;
			d->playing = 1;
			clock_gettime(CLOCK_MONOTONIC, &d->started);
			fprintf(stderr, "winmm: play %s \"%s\" from %u to %u\n", d->alias, d->path, from, end);
		}
	} else if (strcasecmp(word[0], "stop") == 0) {
		position(d);
		d->playing = 0;
		fprintf(stderr, "winmm: stop %s \"%s\" at %u\n", d->alias, d->path, d->pos);
	} else if (strcasecmp(word[0], "close") == 0) {
		d->alias[0] = '\0';
	} else {
		result = MCIERR_UNRECOGNIZED_COMMAND;
	}
	if (ret && retLength > 0) snprintf(ret, retLength, "%s", reply);
	return result;
}
