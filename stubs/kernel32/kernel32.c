/* Stand-in for the INI functions of Windows' kernel32 that System_Set calls
   (GetPrivateProfileString, WritePrivateProfileString). Built as libkernel32.so, where Mono
   finds it for DllImport("kernel32"). Sections and keys match without regard to case; a
   backslash in a path is read as a separator. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static const char *unix_path(const char *path)
{
    static char buf[4096];
    size_t i;
    for (i = 0; path[i] && i < sizeof buf - 1; i++)
        buf[i] = path[i] == '\\' ? '/' : path[i];
    buf[i] = 0;
    return buf;
}

static char *load(const char *path)
{
    FILE *f = fopen(unix_path(path), "rb");
    long len;
    char *text;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    rewind(f);
    text = malloc(len + 1);
    text[fread(text, 1, len, f)] = 0;
    fclose(f);
    return text;
}

/* Returns the start of the key's line in the section, with *next the line after it. Otherwise
   NULL, with *next where a new key goes (after the section's last line), or NULL when the
   section is missing. */
static char *find(char *text, const char *section, const char *key, char **next)
{
    char *line, *eol, *p;
    size_t n;
    int in = 0;
    *next = NULL;
    for (line = text; *line; line = eol) {
        eol = line + strcspn(line, "\n");
        if (*eol)
            eol++;
        for (p = line; *p == ' ' || *p == '\t'; p++)
            ;
        n = strcspn(p, "=]\r\n");
        if (*p == '[') {
            if (in)
                return NULL;
            in = p[n] == ']' && n - 1 == strlen(section) && !strncasecmp(p + 1, section, n - 1);
            if (in)
                *next = eol;
        } else if (in && *p && *p != '\r' && *p != '\n') {
            *next = eol;
            if (p[n] != '=')
                continue;
            while (n && (p[n - 1] == ' ' || p[n - 1] == '\t'))
                n--;
            if (n == strlen(key) && !strncasecmp(p, key, n))
                return line;
        }
    }
    return NULL;
}

long GetPrivateProfileString(const char *section, const char *key, const char *def,
                             char *ret, int size, const char *path)
{
    char *text = load(path), *next;
    char *line = text ? find(text, section, key, &next) : NULL;
    const char *val = def ? def : "";
    size_t len;
    if (line) {
        for (val = strchr(line, '=') + 1; *val == ' ' || *val == '\t'; val++)
            ;
        len = strcspn(val, "\r\n");
        while (len && (val[len - 1] == ' ' || val[len - 1] == '\t'))
            len--;
    } else
        len = strlen(val);
    if (size > 0) {
        if (len > (size_t)size - 1)
            len = size - 1;
        memcpy(ret, val, len);
        ret[len] = 0;
    } else
        len = 0;
    free(text);
    return (long)len;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *path)
{
    char *text = load(path), *next, *line, *cut;
    FILE *f;
    if (!text)
        text = calloc(1, 1);
    line = find(text, section, key, &next);
    cut = line ? line : next ? next : text + strlen(text);
    f = fopen(unix_path(path), "wb");
    if (!f) {
        free(text);
        return 0;
    }
    fwrite(text, 1, cut - text, f);
    if (cut > text && cut[-1] != '\n')
        fputs("\r\n", f);
    if (!next)
        fprintf(f, "[%s]\r\n", section);
    fprintf(f, "%s=%s\r\n", key, val);
    if (next)
        fputs(next, f);
    fclose(f);
    free(text);
    return 1;
}
