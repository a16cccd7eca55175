/* Stand-in for the Glow Unity SDK, the device's native library (own code, written from the game's
   calls). It reports the state written in the text file named by GLOW_SDK_STATE, read afresh at
   each begin (and by the version and mask getters), one `key value` a line:
     version 3
     url http://127.0.0.1:8765/
     mask 5
     client <clientServiceId>            (one line per client, in order)
     touch <clientId> <fingerId> <x> <y> (one line per touch)
   A missing file or key reads as 0 or empty. The mask setter writes its line back to the file. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX 64

typedef struct { unsigned client, finger; float x, y; } touch;

typedef struct {
    int version, n_clients, n_touches;
    unsigned mask;
    char url[512], clients[MAX][128];
    touch touches[MAX];
} state;

static void load(state *s) {
    const char *path = getenv("GLOW_SDK_STATE");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[1024];
    memset(s, 0, sizeof *s);
    while (f && fgets(line, sizeof line, f)) {
        if (sscanf(line, "version %d", &s->version) == 1 || sscanf(line, "mask %u", &s->mask) == 1
            || sscanf(line, "url %511s", s->url) == 1) continue;
        if (s->n_clients < MAX && sscanf(line, "client %127s", s->clients[s->n_clients]) == 1) {
            s->n_clients++;
        } else if (s->n_touches < MAX) {
            touch *t = &s->touches[s->n_touches];
            if (sscanf(line, "touch %u %u %f %f", &t->client, &t->finger, &t->x, &t->y) == 4) s->n_touches++;
        }
    }
    if (f) fclose(f);
}

int glow_unity_sdk_get_version(void) {
    state s;
    load(&s);
    return s.version;
}

void *glow_unity_sdk_begin(void) {
    state *s = malloc(sizeof *s);
    load(s);
    return s;
}

void glow_unity_sdk_end(void *ctx) {
    free(ctx);
}

int glow_unity_sdk_get_n_touches(state *s) {
    return s->n_touches;
}

void glow_unity_sdk_get_touch(state *s, int i, unsigned *client, unsigned *finger, float *x, float *y) {
    *client = s->touches[i].client;
    *finger = s->touches[i].finger;
    *x = s->touches[i].x;
    *y = s->touches[i].y;
}

int glow_unity_sdk_get_n_clients(state *s) {
    return s->n_clients;
}

const char *glow_unity_sdk_get_client_id(state *s, int i) {
    return s->clients[i];
}

const char *glow_unity_sdk_get_client_api_url(state *s) {
    return s->url;
}

unsigned glow_unity_sdk_get_multiscreen_mask(void) {
    state s;
    load(&s);
    return s.mask;
}

void glow_unity_sdk_set_multiscreen_mask(unsigned mask) {
    const char *path = getenv("GLOW_SDK_STATE");
    FILE *f = path ? fopen(path, "r") : NULL;
    char text[16384] = "", line[1024];
    size_t n = 0;
    while (f && fgets(line, sizeof line, f))
        if (strncmp(line, "mask", 4) != 0 && n + strlen(line) + 1 < sizeof text) {
            strcpy(text + n, line);
            n += strlen(line);
            if (text[n - 1] != '\n') text[n++] = '\n';
        }
    if (f) fclose(f);
    if (path && (f = fopen(path, "w"))) {
        fprintf(f, "%smask %u\n", text, mask);
        fclose(f);
    }
}
