/* Stand-in for fwpuclnt.dll (Windows Filtering Platform) on this machine: the provider, sublayer and filter that
   GaldaTro's ForwardPolicy adds are kept in $GALDATRO_HOST/wfp.bin, so another process finds, checks and deletes them;
   nothing filters traffic here. Only the calls ForwardPolicy makes, with its structure layouts (x64). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXISTS 0x80320009u
#define NOT_FOUND 0x80320003u
#define MAX_CONDITIONS 8

typedef struct { uint8_t b[16]; } GUID;
typedef struct { uint32_t type; uint32_t pad; union { uint32_t number; void *pointer; } v; } VALUE;
typedef struct { uint32_t size; void *data; } BLOB;
typedef struct { void *name; void *description; } DISPLAY;
typedef struct { GUID key; DISPLAY display; uint32_t flags; BLOB data; void *service; } PROVIDER;
typedef struct { GUID key; DISPLAY display; uint32_t flags; GUID *provider; BLOB data; uint16_t weight; } SUBLAYER;
typedef struct { GUID key; uint32_t match; VALUE value; } CONDITION;
typedef struct { uint32_t type; GUID key; } ACTION;
typedef struct {
    GUID key; DISPLAY display; uint32_t flags; GUID *provider; BLOB data; GUID layer; GUID sublayer; VALUE weight;
    uint32_t count; CONDITION *conditions; ACTION action; uint64_t context; void *reserved; uint64_t id; VALUE effective;
} FILTER;
typedef struct { VALUE low, high; } RANGE;

typedef struct {
    int has_provider; GUID provider;
    int has_sublayer; GUID sublayer;
    int has_filter; FILTER filter; GUID filter_provider; int has_filter_provider;
    CONDITION conditions[MAX_CONDITIONS]; RANGE ranges[MAX_CONDITIONS];
} STORE;

static void path(char *out, size_t size) {
    const char *host = getenv("GALDATRO_HOST");
    snprintf(out, size, "%s/wfp.bin", host ? host : "/tmp/galdatro-host");
}
static void load(STORE *s) {
    char p[4096]; path(p, sizeof p); memset(s, 0, sizeof *s);
    FILE *f = fopen(p, "rb"); if (!f) return;
    if (fread(s, sizeof *s, 1, f) != 1) memset(s, 0, sizeof *s);
    fclose(f);
}
static uint32_t save(const STORE *s) {
    char p[4096]; path(p, sizeof p);
    FILE *f = fopen(p, "wb"); if (!f) return 5;
    size_t n = fwrite(s, sizeof *s, 1, f); fclose(f);
    return n == 1 ? 0 : 5;
}
static int same(const GUID *a, const GUID *b) { return memcmp(a, b, sizeof *a) == 0; }

uint32_t FwpmEngineOpen0(const void *server, uint32_t auth, void *identity, void *session, void **engine) { *engine = (void *)1; return 0; }
uint32_t FwpmEngineClose0(void *engine) { return 0; }
uint32_t FwpmProviderAdd0(void *engine, const PROVIDER *provider, void *sd) {
    STORE s; load(&s);
    if (s.has_provider && same(&s.provider, &provider->key)) return EXISTS;
    s.has_provider = 1; s.provider = provider->key; return save(&s);
}
uint32_t FwpmSubLayerAdd0(void *engine, const SUBLAYER *layer, void *sd) {
    STORE s; load(&s);
    if (s.has_sublayer && same(&s.sublayer, &layer->key)) return EXISTS;
    s.has_sublayer = 1; s.sublayer = layer->key; return save(&s);
}
uint32_t FwpmFilterAdd0(void *engine, const FILTER *filter, void *sd, uint64_t *id) {
    STORE s; load(&s);
    if (s.has_filter && same(&s.filter.key, &filter->key)) return EXISTS;
    if (filter->count > MAX_CONDITIONS) return 0x80320035u;
    s.has_filter = 1; s.filter = *filter; s.filter.id = 1;
    s.has_filter_provider = filter->provider != NULL;
    if (filter->provider) s.filter_provider = *filter->provider;
    for (uint32_t i = 0; i < filter->count; i++) {
        s.conditions[i] = filter->conditions[i];
        if (filter->conditions[i].value.type == 0x102) s.ranges[i] = *(RANGE *)filter->conditions[i].value.v.pointer;
    }
    *id = 1; return save(&s);
}
uint32_t FwpmFilterGetByKey0(void *engine, const GUID *key, void **out) {
    STORE s; load(&s);
    if (!s.has_filter || !same(&s.filter.key, key)) return NOT_FOUND;
    struct { FILTER filter; GUID provider; CONDITION conditions[MAX_CONDITIONS]; RANGE ranges[MAX_CONDITIONS]; } *block = calloc(1, sizeof *block);
    block->filter = s.filter; block->filter.display.name = block->filter.display.description = NULL; block->filter.data.data = NULL;
    block->provider = s.filter_provider;
    block->filter.provider = s.has_filter_provider ? &block->provider : NULL;
    block->filter.conditions = block->conditions;
    for (uint32_t i = 0; i < s.filter.count; i++) {
        block->conditions[i] = s.conditions[i]; block->ranges[i] = s.ranges[i];
        if (s.conditions[i].value.type == 0x102) block->conditions[i].value.v.pointer = &block->ranges[i];
    }
    *out = block; return 0;
}
uint32_t FwpmFilterDeleteByKey0(void *engine, const GUID *key) {
    STORE s; load(&s);
    if (!s.has_filter || !same(&s.filter.key, key)) return NOT_FOUND;
    s.has_filter = 0; return save(&s);
}
uint32_t FwpmSubLayerDeleteByKey0(void *engine, const GUID *key) {
    STORE s; load(&s);
    if (!s.has_sublayer || !same(&s.sublayer, key)) return NOT_FOUND;
    s.has_sublayer = 0; return save(&s);
}
uint32_t FwpmProviderDeleteByKey0(void *engine, const GUID *key) {
    STORE s; load(&s);
    if (!s.has_provider || !same(&s.provider, key)) return NOT_FOUND;
    s.has_provider = 0; return save(&s);
}
void FwpmFreeMemory0(void **memory) { free(*memory); *memory = NULL; }
