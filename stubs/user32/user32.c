/*
 * Stand-in for Windows' user32 messaging to MSN Messenger, a host program that is not on this
 * machine. Built to libuser32.so beside the program, it exports the two functions
 * personal.win32.MSNMessenger7Win32 calls: the Messenger window is always found, and a
 * WM_COPYDATA message prints the text Messenger would show, on one line of standard output.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define WM_COPYDATA 74
#define MESSENGER_WINDOW 0x547

/* The layout the caller marshals: two ints, then a pointer-sized address. */
typedef struct {
	int32_t dwData;
	int32_t cbData;
	const uint16_t *lpData;
} COPYDATASTRUCT;

int32_t FindWindowExA(int32_t parent, int32_t after, const char *className, const char *windowName)
{
	return (after == 0 && className != NULL && strcmp(className, "MsnMsgrUIManager") == 0) ? MESSENGER_WINDOW : 0;
}

/*
 * The payload is UTF-16 fields, each closed by the two characters '\' '0':
 * (empty) \0 category \0 enabled \0 format \0 text \0. The format's {0} stands for the text.
 */
int32_t SendMessageA(int32_t window, int32_t message, int32_t wParam, const COPYDATASTRUCT *data)
{
	char fields[5][1024];
	int field = 0, length = 0, count, i;
	char *format, *hole;

	if (window != MESSENGER_WINDOW || message != WM_COPYDATA || data == NULL || data->lpData == NULL)
		return 0;
	memset(fields, 0, sizeof fields);
	count = data->cbData / 2;
	for (i = 0; i < count && field < 5; i++) {
		uint16_t c = data->lpData[i];
		if (c == '\\' && i + 1 < count && data->lpData[i + 1] == '0') {
			field++;
			length = 0;
			i++;
		} else if (length < 1023) {
			/* UTF-8 for the characters below U+0800, '?' past them. */
			if (c < 0x80) {
				fields[field][length++] = (char) c;
			} else if (c < 0x800 && length < 1022) {
				fields[field][length++] = (char) (0xC0 | (c >> 6));
				fields[field][length++] = (char) (0x80 | (c & 0x3F));
			} else {
				fields[field][length++] = '?';
			}
		}
	}
	if (strcmp(fields[2], "1") != 0) {
		printf("Messenger: (%s cleared)\n", fields[1]);
	} else {
		format = fields[3];
		hole = strstr(format, "{0}");
		if (hole != NULL)
			printf("Messenger: %.*s%s%s\n", (int) (hole - format), format, fields[4], hole + 3);
		else
			printf("Messenger: %s%s\n", format, fields[4]);
	}
	fflush(stdout);
	return 1;
}
