/* Stands in for kernel32's FormatMessage and GetLastError, as Bravorio.Utilities' API_Error calls them.
   Mono finds it for "kernel32" through Bravorio.Utilities.dll.config. Numbers are read as the C library's
   error numbers and the text is its own message for them. */
#define _GNU_SOURCE
#include <errno.h>
#include <stdio.h>
#include <string.h>

unsigned int GetLastError(void)
{
    return (unsigned int)errno;
}

/* Writes the message for messageId with CR LF at the end, as Windows gives it, and returns the number of
   characters written; 0 when the number has no message or the buffer is too small. */
unsigned int FormatMessage(unsigned int flags, const void *source, unsigned int messageId,
                           unsigned int languageId, char *buffer, unsigned int size, void *arguments)
{
    const char *text = strerrordesc_np((int)messageId);
    if (text == NULL)
        return 0;
    int length = snprintf(buffer, size, "%s\r\n", text);
    return length > 0 && (unsigned int)length < size ? (unsigned int)length : 0;
}
