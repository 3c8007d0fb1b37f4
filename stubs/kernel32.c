/* Stand-in for kernel32's GetPrivateProfileString and WritePrivateProfileString (Windows ini
 * files), which MyDataWCF (wcf4qreport.ini) and DatasListView (qinputlistview.ini) call through
 * [DllImport("kernel32")].
 * Built as libkernel32.so (gcc) beside the program so that Mono loads it for "kernel32".
 * Files hold "[section]" lines and "key=value" lines; sections and keys match ignoring case,
 * a backslash in a path is taken as '/'. Strings are Mono's Ansi marshalling (UTF-8). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static void fix_path(const char *in, char *out, size_t n)
{
    size_t i;
    for (i = 0; in[i] && i + 1 < n; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = 0;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Is line (trimmed) the header "[section]"? Modifies line. */
static int is_section(char *line, const char *section)
{
    size_t n = strlen(line);
    if (n < 2 || line[0] != '[' || line[n - 1] != ']') return 0;
    line[n - 1] = 0;
    return strcasecmp(trim(line + 1), section) == 0;
}

/* If line is "key=value" for key, returns the value (trimmed), else NULL. Modifies line. */
static char *key_value(char *line, const char *key)
{
    char *eq = strchr(line, '=');
    if (!eq) return NULL;
    *eq = 0;
    if (strcasecmp(trim(line), key) != 0) { *eq = '='; return NULL; }
    return trim(eq + 1);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    char path[4096], line[8192], *v;
    const char *found = def ? def : "";
    char value[8192] = "";
    int in = 0;
    FILE *f;
    fix_path(file, path, sizeof path);
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f)) {
            char *t = trim(line);
            if (t[0] == '[') { in = is_section(t, section); continue; }
            if (in && (v = key_value(t, key)) != NULL) {
                strncpy(value, v, sizeof value - 1);
                found = value;
                break;
            }
        }
        fclose(f);
    }
    if (size <= 0) return 0;
    strncpy(ret, found, (size_t)size - 1);
    ret[size - 1] = 0;
    return (int)strlen(ret);
}

/* Replaces the key's line in its section, or adds it at the section's end (or a new section). */
long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *file)
{
    char path[4096], line[8192], copy[8192];
    char *text = NULL;
    size_t len = 0, cap = 0;
    int in = 0, done = 0, seen = 0;
    FILE *f;
    fix_path(file, path, sizeof path);

#define ADD(s) do { size_t l = strlen(s); if (len + l + 1 > cap) { cap = (len + l + 1) * 2; \
    text = realloc(text, cap); } memcpy(text + len, s, l + 1); len += l; } while (0)
#define ADD_KEY() do { ADD(key); ADD("="); ADD(val); ADD("\n"); done = 1; } while (0)

    ADD("");
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f)) {
            char *t;
            strcpy(copy, line);
            t = trim(copy);
            if (t[0] == '[') {
                if (in && !done) ADD_KEY();
                in = is_section(t, section);
                seen |= in;
            } else if (in && !done && key_value(t, key) != NULL) {
                ADD_KEY();
                continue;
            }
            ADD(line);
            if (len && text[len - 1] != '\n') ADD("\n");
        }
        fclose(f);
    }
    if (!done) {
        if (!seen) { ADD("["); ADD(section); ADD("]\n"); }
        ADD_KEY();
    }
    if ((f = fopen(path, "w")) == NULL) { free(text); return 0; }
    fputs(text, f);
    fclose(f);
    free(text);
    return 1;
}
