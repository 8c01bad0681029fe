/*
 * Stand-in for the Windows API on Linux: the KERNEL32, USER32 and GDI32 functions and the wgl*
 * entries of OPENGL32 that the viewer calls, done with POSIX files, Xlib and GLX. It is not the
 * Windows API; MapViewer.exe.config maps those DLL names here under Mono, and on Windows the real
 * DLLs serve. A window handle is the X11 window of a Mono control.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/glx.h>

typedef struct { int fd; } FILEHANDLE;
typedef struct VIEW { void *p; size_t size; struct VIEW *next; } VIEW;
typedef struct { Display *dpy; Window win; XVisualInfo *vi; int refs; struct FONT *font; } DC;
typedef struct { GLXContext ctx; DC *dc; } RC;
typedef struct FONT { char face[64]; int height, weight; } FONT;

static VIEW *views;
static Display *current;

unsigned int GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (unsigned int)(ts.tv_sec * 1000 + ts.tv_nsec / 1000000);
}

/* Files: a handle holds an open descriptor; a mapping handle holds its own copy. */
void *CreateFileA(const char *name, unsigned int access, unsigned int share, void *sa,
                  unsigned int creation, unsigned int flags, void *tmpl)
{
    char path[4096];
    int fd;
    FILEHANDLE *h;
    strncpy(path, name, sizeof(path) - 1);
    path[sizeof(path) - 1] = 0;
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    fd = open(path, O_RDONLY);
    if (fd < 0)
        return (void *)-1;
    h = malloc(sizeof(FILEHANDLE));
    h->fd = fd;
    return h;
}

unsigned int GetFileSize(void *h, unsigned int *high)
{
    struct stat st;
    if (fstat(((FILEHANDLE *)h)->fd, &st) != 0)
        return 0xFFFFFFFF;
    if (high)
        *high = (unsigned int)((uint64_t)st.st_size >> 32);
    return (unsigned int)st.st_size;
}

void *CreateFileMappingA(void *h, void *sa, unsigned int protect, unsigned int high,
                         unsigned int low, const char *name)
{
    FILEHANDLE *m = malloc(sizeof(FILEHANDLE));
    m->fd = dup(((FILEHANDLE *)h)->fd);
    return m;
}

void *MapViewOfFile(void *h, unsigned int access, unsigned int high, unsigned int low, size_t size)
{
    struct stat st;
    VIEW *v;
    void *p;
    int fd = ((FILEHANDLE *)h)->fd;
    if (fstat(fd, &st) != 0 || st.st_size == 0)
        return NULL;
    p = mmap(NULL, st.st_size, PROT_READ, MAP_PRIVATE, fd, 0);
    if (p == MAP_FAILED)
        return NULL;
    v = malloc(sizeof(VIEW));
    v->p = p;
    v->size = st.st_size;
    v->next = views;
    views = v;
    return p;
}

int UnmapViewOfFile(void *p)
{
    for (VIEW **v = &views; *v; v = &(*v)->next) {
        if ((*v)->p == p) {
            VIEW *found = *v;
            *v = found->next;
            munmap(found->p, found->size);
            free(found);
            return 1;
        }
    }
    return 0;
}

int CloseHandle(void *h)
{
    close(((FILEHANDLE *)h)->fd);
    free(h);
    return 1;
}

/* Device contexts: a connection of their own to the display, the window and its visual. */
static void release(DC *dc)
{
    if (--dc->refs == 0) {
        if (current == dc->dpy)
            current = NULL;
        XFree(dc->vi);
        XCloseDisplay(dc->dpy);
        free(dc);
    }
}

void *GetDC(void *hwnd)
{
    XWindowAttributes wa;
    XVisualInfo tmpl;
    int n;
    DC *dc;
    Display *dpy = XOpenDisplay(NULL);
    if (!dpy)
        return NULL;
    if (!XGetWindowAttributes(dpy, (Window)hwnd, &wa)) {
        XCloseDisplay(dpy);
        return NULL;
    }
    tmpl.visualid = XVisualIDFromVisual(wa.visual);
    dc = calloc(1, sizeof(DC));
    dc->dpy = dpy;
    dc->win = (Window)hwnd;
    dc->vi = XGetVisualInfo(dpy, VisualIDMask, &tmpl, &n);
    dc->refs = 1;
    return dc;
}

int ReleaseDC(void *hwnd, void *dc)
{
    release((DC *)dc);
    return 1;
}

/* The window keeps its own visual: format 1 is that visual, when GLX can draw to it. */
int ChoosePixelFormat(void *hdc, const void *pfd)
{
    DC *dc = hdc;
    int gl = 0;
    return dc->vi && glXGetConfig(dc->dpy, dc->vi, GLX_USE_GL, &gl) == 0 && gl ? 1 : 0;
}

int SetPixelFormat(void *hdc, int format, const void *pfd)
{
    return format == 1;
}

void *wglCreateContext(void *hdc)
{
    DC *dc = hdc;
    RC *rc;
    GLXContext ctx = glXCreateContext(dc->dpy, dc->vi, NULL, True);
    if (!ctx)
        return NULL;
    rc = malloc(sizeof(RC));
    rc->ctx = ctx;
    rc->dc = dc;
    dc->refs++;
    return rc;
}

int wglMakeCurrent(void *hdc, void *hrc)
{
    DC *dc = hdc;
    RC *rc = hrc;
    if (!rc) {
        if (current)
            glXMakeCurrent(current, None, NULL);
        current = NULL;
        return 1;
    }
    current = rc->dc->dpy;
    return glXMakeCurrent(current, dc->win, rc->ctx);
}

int wglDeleteContext(void *hrc)
{
    RC *rc = hrc;
    if (current == rc->dc->dpy)
        wglMakeCurrent(NULL, NULL);
    glXDestroyContext(rc->dc->dpy, rc->ctx);
    release(rc->dc);
    free(rc);
    return 1;
}

int SwapBuffers(void *hdc)
{
    DC *dc = hdc;
    glXSwapBuffers(dc->dpy, dc->win);
    return 1;
}

/* Fonts: the request is kept until wglUseFontBitmapsA loads the nearest X core font. */
void *CreateFontA(int height, int width, int escapement, int orientation, int weight,
                  unsigned int italic, unsigned int underline, unsigned int strikeout,
                  unsigned int charset, unsigned int precision, unsigned int clip,
                  unsigned int quality, unsigned int pitch, const char *face)
{
    FONT *f = calloc(1, sizeof(FONT));
    for (int i = 0; face && face[i] && i < 63; i++)
        f->face[i] = (face[i] >= 'A' && face[i] <= 'Z') ? face[i] + 32 : face[i];
    f->height = height < 0 ? -height : height;
    f->weight = weight;
    return f;
}

void *SelectObject(void *hdc, void *obj)
{
    DC *dc = hdc;
    void *old = dc->font;
    dc->font = obj;
    return old;
}

int DeleteObject(void *obj)
{
    free(obj);
    return 1;
}

int wglUseFontBitmapsA(void *hdc, unsigned int first, unsigned int count, unsigned int base)
{
    DC *dc = hdc;
    XFontStruct *fs = NULL;
    char name[160];
    if (dc->font) {
        snprintf(name, sizeof(name), "-*-%s-%s-r-normal--%d-*-*-*-*-*-iso8859-1", dc->font->face,
                 dc->font->weight >= 600 ? "bold" : "medium", dc->font->height);
        fs = XLoadQueryFont(dc->dpy, name);
        if (!fs) {
            snprintf(name, sizeof(name), "-*-*-%s-r-normal--%d-*-*-*-*-*-iso8859-1",
                     dc->font->weight >= 600 ? "bold" : "medium", dc->font->height);
            fs = XLoadQueryFont(dc->dpy, name);
        }
    }
    if (!fs)
        fs = XLoadQueryFont(dc->dpy, "fixed");
    if (!fs)
        return 0;
    glXUseXFont(fs->fid, first, count, base);
    XFreeFont(dc->dpy, fs);
    return 1;
}
