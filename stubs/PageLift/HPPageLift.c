/*
 * Stand-in for the vendor's PageLift document library (HPPageLift), which DocEnhanceProxy calls through
 * P/Invoke: the same functions, doing the work. An engine holds an image (8-bit RGBA, the first row the
 * top). Detection takes the background to be the colour most of the image's border has, and finds the
 * four corners of what differs from it (the page): the points of the foreground furthest up-left,
 * up-right, down-right and down-left. Rectifying maps that quadrilateral onto an upright rectangle as long
 * and wide as its sides, so the page comes out cropped and straightened; enhancing stretches the image's
 * contrast so that its darkest ink becomes black and its paper white. Built by Gotham_Mac.csproj with the
 * C compiler; the bool results are ints, as P/Invoke reads them.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>

typedef struct { int width, height; uint8_t *pixels; } Image;
typedef struct { Image image; } Engine;
typedef struct { int width, height, ulX, ulY, llX, llY, lrX, lrY, urX, urY; } Quadrilateral;

static Image *new_image(int width, int height)
{
    Image *image = malloc(sizeof(Image));
    image->width = width;
    image->height = height;
    image->pixels = calloc((size_t)width * height, 4);
    return image;
}

Engine *CreateDocProcessingEngine(const uint8_t *inputBytes, int width, int height)
{
    if (inputBytes == NULL || width <= 0 || height <= 0)
        return NULL;
    Engine *engine = malloc(sizeof(Engine));
    engine->image.width = width;
    engine->image.height = height;
    engine->image.pixels = malloc((size_t)width * height * 4);
    memcpy(engine->image.pixels, inputBytes, (size_t)width * height * 4);
    return engine;
}

int FreeDocProcessingEngine(Engine *engine)
{
    if (engine == NULL)
        return 0;
    free(engine->image.pixels);
    free(engine);
    return 1;
}

static int compare_bytes(const void *a, const void *b)
{
    return *(const uint8_t *)a - *(const uint8_t *)b;
}

/* The median of each colour channel along the image's border. */
static void background(const Image *image, uint8_t colour[3])
{
    int w = image->width, h = image->height, n = 0;
    uint8_t *values = malloc((size_t)2 * (w + h));
    for (int c = 0; c < 3; c++) {
        n = 0;
        for (int x = 0; x < w; x++) {
            values[n++] = image->pixels[(size_t)x * 4 + c];
            values[n++] = image->pixels[((size_t)(h - 1) * w + x) * 4 + c];
        }
        for (int y = 0; y < h; y++) {
            values[n++] = image->pixels[((size_t)y * w) * 4 + c];
            values[n++] = image->pixels[((size_t)y * w + w - 1) * 4 + c];
        }
        qsort(values, n, 1, compare_bytes);
        colour[c] = values[n / 2];
    }
    free(values);
}

Quadrilateral *DetectQuadrilateral(Engine *engine)
{
    if (engine == NULL)
        return NULL;
    const Image *image = &engine->image;
    int w = image->width, h = image->height;
    uint8_t ground[3];
    background(image, ground);
    Quadrilateral *q = malloc(sizeof(Quadrilateral));
    /* With nothing on the background the whole image is the page. */
    *q = (Quadrilateral){ w, h, 0, 0, 0, h - 1, w - 1, h - 1, w - 1, 0 };
    int found = 0;
    for (int y = 0; y < h; y++) {
        for (int x = 0; x < w; x++) {
            const uint8_t *p = image->pixels + ((size_t)y * w + x) * 4;
            int differs = 0;
            for (int c = 0; c < 3; c++)
                differs |= abs(p[c] - ground[c]) > 32;
            if (!differs)
                continue;
            if (!found) {
                q->ulX = q->urX = q->lrX = q->llX = x;
                q->ulY = q->urY = q->lrY = q->llY = y;
                found = 1;
            }
            if (x + y < q->ulX + q->ulY) { q->ulX = x; q->ulY = y; }
            if (x + y > q->lrX + q->lrY) { q->lrX = x; q->lrY = y; }
            if (x - y > q->urX - q->urY) { q->urX = x; q->urY = y; }
            if (x - y < q->llX - q->llY) { q->llX = x; q->llY = y; }
        }
    }
    return q;
}

static double distance(int x1, int y1, int x2, int y2)
{
    return sqrt((double)(x1 - x2) * (x1 - x2) + (double)(y1 - y2) * (y1 - y2));
}

/* The colour at a point between pixels, from the four around it. */
static void sample(const Image *image, double x, double y, uint8_t *out)
{
    if (x < 0) x = 0;
    if (y < 0) y = 0;
    if (x > image->width - 1) x = image->width - 1;
    if (y > image->height - 1) y = image->height - 1;
    int x0 = (int)x, y0 = (int)y;
    int x1 = x0 + 1 < image->width ? x0 + 1 : x0, y1 = y0 + 1 < image->height ? y0 + 1 : y0;
    double fx = x - x0, fy = y - y0;
    for (int c = 0; c < 4; c++) {
        double top = image->pixels[((size_t)y0 * image->width + x0) * 4 + c] * (1 - fx) + image->pixels[((size_t)y0 * image->width + x1) * 4 + c] * fx;
        double bottom = image->pixels[((size_t)y1 * image->width + x0) * 4 + c] * (1 - fx) + image->pixels[((size_t)y1 * image->width + x1) * 4 + c] * fx;
        out[c] = (uint8_t)(top * (1 - fy) + bottom * fy + 0.5);
    }
}

Image *GetRectifyImage(Engine *engine, const Quadrilateral *q)
{
    if (engine == NULL || q == NULL)
        return NULL;
    double top = distance(q->ulX, q->ulY, q->urX, q->urY), bottom = distance(q->llX, q->llY, q->lrX, q->lrY);
    double left = distance(q->ulX, q->ulY, q->llX, q->llY), right = distance(q->urX, q->urY, q->lrX, q->lrY);
    int width = (int)((top > bottom ? top : bottom) + 1.5), height = (int)((left > right ? left : right) + 1.5);
    Image *out = new_image(width, height);
    for (int v = 0; v < height; v++) {
        double b = height > 1 ? (double)v / (height - 1) : 0;
        for (int u = 0; u < width; u++) {
            double a = width > 1 ? (double)u / (width - 1) : 0;
            double x = (1 - a) * (1 - b) * q->ulX + a * (1 - b) * q->urX + a * b * q->lrX + (1 - a) * b * q->llX;
            double y = (1 - a) * (1 - b) * q->ulY + a * (1 - b) * q->urY + a * b * q->lrY + (1 - a) * b * q->llY;
            sample(&engine->image, x, y, out->pixels + ((size_t)v * width + u) * 4);
        }
    }
    return out;
}

Image *GetEnhanceImage(const Image *image)
{
    if (image == NULL)
        return NULL;
    size_t count = (size_t)image->width * image->height;
    long histogram[256] = { 0 };
    for (size_t i = 0; i < count; i++) {
        const uint8_t *p = image->pixels + i * 4;
        histogram[(299 * p[0] + 587 * p[1] + 114 * p[2]) / 1000]++;
    }
    /* The darkest and lightest hundredth of the pixels are taken as ink and paper. */
    int dark = 0, light = 255;
    for (long seen = 0; dark < 255 && (seen += histogram[dark]) < (long)(count / 100); dark++);
    for (long seen = 0; light > 0 && (seen += histogram[light]) < (long)(count / 100); light--);
    if (light <= dark) {
        dark = 0;
        light = 255;
    }
    Image *out = new_image(image->width, image->height);
    for (size_t i = 0; i < count; i++) {
        for (int c = 0; c < 3; c++) {
            int value = (image->pixels[i * 4 + c] - dark) * 255 / (light - dark);
            out->pixels[i * 4 + c] = value < 0 ? 0 : value > 255 ? 255 : value;
        }
        out->pixels[i * 4 + 3] = image->pixels[i * 4 + 3];
    }
    return out;
}

uint8_t *GetDocEnhanceImageBytes(const Image *image) { return image == NULL ? NULL : image->pixels; }

int GetDocEnhanceImageSize(const Image *image) { return image == NULL ? 0 : image->width * image->height * 4; }

int GetDocEnhanceImageWidth(const Image *image) { return image == NULL ? 0 : image->width; }

int GetDocEnhanceImageHeight(const Image *image) { return image == NULL ? 0 : image->height; }

int FreeDocEnhanceImage(Image *image)
{
    if (image == NULL)
        return 0;
    free(image->pixels);
    free(image);
    return 1;
}

Quadrilateral *CreateQuadrilateral(int width, int height, int ulX, int ulY, int llX, int llY, int lrX, int lrY, int urX, int urY)
{
    Quadrilateral *q = malloc(sizeof(Quadrilateral));
    *q = (Quadrilateral){ width, height, ulX, ulY, llX, llY, lrX, lrY, urX, urY };
    return q;
}

int FreeQuadrilateral(Quadrilateral *q)
{
    if (q == NULL)
        return 0;
    free(q);
    return 1;
}

int GetLowerLeftCornerX(const Quadrilateral *q) { return q->llX; }

int GetLowerLeftCornerY(const Quadrilateral *q) { return q->llY; }

int GetLowerRightCornerX(const Quadrilateral *q) { return q->lrX; }

int GetLowerRightCornerY(const Quadrilateral *q) { return q->lrY; }

int GetUpperLeftCornerX(const Quadrilateral *q) { return q->ulX; }

int GetUpperLeftCornerY(const Quadrilateral *q) { return q->ulY; }

int GetUpperRightCornerX(const Quadrilateral *q) { return q->urX; }

int GetUpperRightCornerY(const Quadrilateral *q) { return q->urY; }
