/*
 * Stand-in for D2F.DLL, the native image-to-PDF converter that PdfFileAccD2F imports and that
 * cannot be had here. It offers the four functions of the plug-in's DllImport lines, with the same
 * signatures, and hands the PDF writing on to libhpdf (Debian's libhpdf-dev).
 *
 * The plug-in hands every page over as a JPEG file; each becomes a new page the size of the image
 * (one point a pixel), with the JPEG data embedded as it is. The compression arguments of
 * D2FOpenFile say how the converter would encode a page again; no page here is, so they are unused.
 */
#include <stdlib.h>
#include <string.h>
#include <hpdf.h>

typedef int BOOL;

/* D2F_FILE_TYPE of the plug-in: the only type this stand-in writes. */
#define D2F_TYPE_PDF 0x10

typedef struct {
    HPDF_Doc pdf;
    char *path;
    int failed;
} D2FFile;

static char dll_path[4096];

static void on_error(HPDF_STATUS error_no, HPDF_STATUS detail_no, void *user_data)
{
    (void)error_no;
    (void)detail_no;
    ((D2FFile *)user_data)->failed = 1;
}

/* Starts a PDF document for filePath; NULL for a type it cannot write or on failure. */
void *D2FOpenFile(const char *filePath, int fileType, int comp1, int comp8, int comp24)
{
    D2FFile *file;

    (void)comp1;
    (void)comp8;
    (void)comp24;
    if (filePath == NULL || fileType != D2F_TYPE_PDF)
        return NULL;
    file = calloc(1, sizeof(D2FFile));
    if (file == NULL)
        return NULL;
    file->path = strdup(filePath);
    file->pdf = HPDF_New(on_error, file);
    if (file->pdf == NULL || file->path == NULL) {
        free(file->path);
        free(file);
        return NULL;
    }
    return file;
}

/* Adds the image file as a new page the size of the image. */
BOOL D2FWritePageFileToFile(void *handle, const char *imgFile)
{
    D2FFile *file = handle;
    HPDF_Image image;
    HPDF_Page page;
    HPDF_REAL width, height;

    if (file == NULL || imgFile == NULL)
        return 0;
    file->failed = 0;
    image = HPDF_LoadJpegImageFromFile(file->pdf, imgFile);
    if (image == NULL || file->failed)
        return 0;
    width = (HPDF_REAL)HPDF_Image_GetWidth(image);
    height = (HPDF_REAL)HPDF_Image_GetHeight(image);
    page = HPDF_AddPage(file->pdf);
    if (page == NULL)
        return 0;
    HPDF_Page_SetWidth(page, width);
    HPDF_Page_SetHeight(page, height);
    HPDF_Page_DrawImage(page, image, 0, 0, width, height);
    return !file->failed;
}

/* Writes the document to its path and frees the handle. */
BOOL D2FCloseFile(void *handle)
{
    D2FFile *file = handle;
    BOOL saved;

    if (file == NULL)
        return 0;
    file->failed = 0;
    saved = HPDF_SaveToFile(file->pdf, file->path) == HPDF_OK && !file->failed;
    HPDF_Free(file->pdf);
    free(file->path);
    free(file);
    return saved;
}

/* Records the folder that the converter was installed in. */
BOOL D2FSetDLLPath(const char *dllPath)
{
    if (dllPath == NULL || strlen(dllPath) >= sizeof(dll_path))
        return 0;
    strcpy(dll_path, dllPath);
    return 1;
}
