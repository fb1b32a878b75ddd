/* Stand-in for the two kernel32 functions that 004's NativeDllHelper imports, over the
   process environment of libc (strings are UTF-8, as .NET marshals them on Linux). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

uint32_t GetEnvironmentVariable(const char *name, char *value, uint32_t size)
{
    const char *found = getenv(name);
    size_t length;
    if (!found)
        return 0;
    length = strlen(found);
    if (length + 1 > size)
        return (uint32_t)(length + 1);
    memcpy(value, found, length + 1);
    return (uint32_t)length;
}

int32_t SetEnvironmentVariable(const char *name, const char *value)
{
    return (value ? setenv(name, value, 1) : unsetenv(name)) == 0;
}
