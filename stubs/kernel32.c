/*
 * Stand-in for the KERNEL32.DLL functions that the program calls, for Mono on Linux
 * (mapped in src/App.config): the ini-file profile functions, GetTickCount, and the
 * serial-port functions that read the foot switch. A serial port is a tty; a plain file
 * also serves as the switch, with DSR on while its first byte is '1'.
 * Strings arrive as UTF-8 bytes; names are compared without regard to ASCII case.
 */
#include <ctype.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/ioctl.h>
#include <time.h>
#include <unistd.h>

#define LINE_SIZE 4096

typedef struct { char **line; int count; } Ini;

static char *trim(char *s)
{
	char *e;
	while (isspace((unsigned char)*s)) s++;
	e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
	return s;
}

static void ini_load(Ini *ini, const char *file)
{
	FILE *f = fopen(file, "rb");
	char buf[LINE_SIZE];
	ini->line = NULL;
	ini->count = 0;
	if (!f) return;
	while (fgets(buf, sizeof buf, f)) {
		buf[strcspn(buf, "\r\n")] = '\0';
		ini->line = realloc(ini->line, sizeof(char *) * (ini->count + 1));
		ini->line[ini->count++] = strdup(buf);
	}
	fclose(f);
}

static void ini_free(Ini *ini)
{
	int i;
	for (i = 0; i < ini->count; i++) free(ini->line[i]);
	free(ini->line);
}

/* Returns 1 when the line is a section header, with its name copied into name. */
static int is_section(const char *line, char *name, size_t size)
{
	char tmp[LINE_SIZE], *s, *e;
	snprintf(tmp, sizeof tmp, "%s", line);
	s = trim(tmp);
	if (*s != '[' || !(e = strchr(s, ']'))) return 0;
	*e = '\0';
	snprintf(name, size, "%s", trim(s + 1));
	return 1;
}

/* Returns the index of the header of section, or -1. */
static int find_section(Ini *ini, const char *section)
{
	char name[LINE_SIZE];
	int i;
	for (i = 0; i < ini->count; i++)
		if (is_section(ini->line[i], name, sizeof name) && strcasecmp(name, section) == 0) return i;
	return -1;
}

/* Returns the line after the last line of the section that starts at header. */
static int section_end(Ini *ini, int header)
{
	char name[LINE_SIZE];
	int i;
	for (i = header + 1; i < ini->count; i++)
		if (is_section(ini->line[i], name, sizeof name)) break;
	return i;
}

/* Returns the index of key within the section at header, or -1; its value is copied into value. */
static int find_key(Ini *ini, int header, const char *key, char *value, size_t size)
{
	char tmp[LINE_SIZE], *eq;
	int i, end = section_end(ini, header);
	for (i = header + 1; i < end; i++) {
		snprintf(tmp, sizeof tmp, "%s", ini->line[i]);
		if (!(eq = strchr(tmp, '='))) continue;
		*eq = '\0';
		if (strcasecmp(trim(tmp), key) == 0) {
			if (value) snprintf(value, size, "%s", trim(eq + 1));
			return i;
		}
	}
	return -1;
}

static int ini_get(const char *section, const char *key, const char *file, char *value, size_t size)
{
	Ini ini;
	int header, found = 0;
	ini_load(&ini, file);
	header = find_section(&ini, section);
	if (header >= 0) found = find_key(&ini, header, key, value, size) >= 0;
	ini_free(&ini);
	return found;
}

static void remove_lines(Ini *ini, int from, int to)
{
	int i;
	for (i = from; i < to; i++) free(ini->line[i]);
	memmove(ini->line + from, ini->line + to, sizeof(char *) * (ini->count - to));
	ini->count -= to - from;
}

static void insert_line(Ini *ini, int at, const char *text)
{
	ini->line = realloc(ini->line, sizeof(char *) * (ini->count + 1));
	memmove(ini->line + at + 1, ini->line + at, sizeof(char *) * (ini->count - at));
	ini->line[at] = strdup(text);
	ini->count++;
}

uint32_t GetPrivateProfileString(const char *section, const char *key, const char *def,
	char *buffer, uint32_t size, const char *file)
{
	char value[LINE_SIZE];
	size_t n;
	if (size == 0) return 0;
	if (!ini_get(section, key, file, value, sizeof value))
		snprintf(value, sizeof value, "%s", def ? def : "");
	n = strlen(value);
	if (n > size - 1) n = size - 1;
	memcpy(buffer, value, n);
	buffer[n] = '\0';
	return (uint32_t)n;
}

uint32_t GetPrivateProfileInt(const char *section, const char *key, int def, const char *file)
{
	char value[LINE_SIZE];
	if (!ini_get(section, key, file, value, sizeof value)) return (uint32_t)def;
	return (uint32_t)strtoul(isdigit((unsigned char)value[0]) ? value : "0", NULL, 10);
}

uint32_t GetPrivateProfileSectionNames(char *buffer, uint32_t size, const char *file)
{
	char name[LINE_SIZE];
	Ini ini;
	uint32_t used = 0;
	int i, cut = 0;
	if (size < 2) return 0;
	ini_load(&ini, file);
	for (i = 0; i < ini.count && !cut; i++) {
		size_t n;
		if (!is_section(ini.line[i], name, sizeof name)) continue;
		n = strlen(name) + 1;
		if (used + n + 1 > size) {
			n = size - 2 - used;
			cut = 1;
		}
		memcpy(buffer + used, name, n);
		used += n;
	}
	ini_free(&ini);
	if (cut) {
		buffer[size - 2] = '\0';
		buffer[size - 1] = '\0';
		return size - 2;
	}
	buffer[used] = '\0';
	return used;
}

uint32_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
	char line[LINE_SIZE];
	Ini ini;
	FILE *f;
	int i, header, at;
	ini_load(&ini, file);
	header = find_section(&ini, section);
	if (!key) {
		if (header >= 0) remove_lines(&ini, header, section_end(&ini, header));
	} else if (header < 0) {
		if (value) {
			snprintf(line, sizeof line, "[%s]", section);
			insert_line(&ini, ini.count, line);
			snprintf(line, sizeof line, "%s=%s", key, value);
			insert_line(&ini, ini.count, line);
		}
	} else if ((at = find_key(&ini, header, key, NULL, 0)) >= 0) {
		remove_lines(&ini, at, at + 1);
		if (value) {
			snprintf(line, sizeof line, "%s=%s", key, value);
			insert_line(&ini, at, line);
		}
	} else if (value) {
		/* A new key goes after the last non-blank line of its section. */
		at = section_end(&ini, header);
		while (at > header + 1 && *trim(strcpy(line, ini.line[at - 1])) == '\0') at--;
		snprintf(line, sizeof line, "%s=%s", key, value);
		insert_line(&ini, at, line);
	}
	f = fopen(file, "wb");
	if (f) {
		for (i = 0; i < ini.count; i++) fprintf(f, "%s\r\n", ini.line[i]);
		fclose(f);
	}
	ini_free(&ini);
	return f != NULL;
}

uint32_t GetTickCount(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (uint32_t)((uint64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000);
}

/* A handle is the file descriptor plus one, so it is never zero. */
#define FD(handle) ((int)(intptr_t)(handle) - 1)

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
	uint32_t disposition, uint32_t flags, void *templ)
{
	int fd = open(name, O_RDWR | O_NOCTTY | O_NONBLOCK);
	return fd < 0 ? -1 : (intptr_t)fd + 1;
}

int EscapeCommFunction(intptr_t handle, uint32_t func)
{
	int bits;
	if (fcntl(FD(handle), F_GETFD) < 0) return 0;
	if (!isatty(FD(handle))) return 1;
	bits = (func == 4) ? TIOCM_RTS : TIOCM_DTR;
	return ioctl(FD(handle), func == 5 ? TIOCMBIS : TIOCMBIC, &bits) == 0;
}

int GetCommModemStatus(intptr_t handle, uint32_t *status)
{
	int bits = 0;
	char c = 0;
	*status = 0;
	if (fcntl(FD(handle), F_GETFD) < 0) return 0;
	if (isatty(FD(handle))) {
		if (ioctl(FD(handle), TIOCMGET, &bits) != 0) return 0;
		*status = (bits & TIOCM_DSR) ? 0x20 : 0;
	} else if (pread(FD(handle), &c, 1, 0) == 1 && c == '1') {
		*status = 0x20;
	}
	return 1;
}

int CloseHandle(intptr_t handle)
{
	return close(FD(handle)) == 0;
}
