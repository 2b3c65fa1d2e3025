/* Stand-in for the TSC label printer's library TSCLib.dll (a device, not attached here). It has
   the functions the Printer part (011) declares and writes each call it receives, in order, as
   one line "name arg,arg,..." to a file named after the port that openport opened (relative to
   the working directory), so a label can be read back; closeport closes the file. Built as
   libTSCLib.so, which Mono loads for DllImport("TSCLib.dll") from beside the calling assembly.
   Every call answers 1, or 0 when no port is open. */
#include <stdarg.h>
#include <stdio.h>

static FILE *port_file;

static int put(const char *format, ...)
{
    va_list args;
    if (port_file == NULL)
        return 0;
    va_start(args, format);
    vfprintf(port_file, format, args);
    va_end(args);
    fputc('\n', port_file);
    fflush(port_file);
    return 1;
}

int openport(const char *port)
{
    if (port_file != NULL)
        fclose(port_file);
    port_file = fopen(port, "a");
    return put("openport %s", port);
}

int closeport(void)
{
    int result = put("closeport");
    if (port_file != NULL)
        fclose(port_file);
    port_file = NULL;
    return result;
}

int about(void) { return put("about"); }

int setup(const char *width, const char *height, const char *speed, const char *density,
          const char *sensor, const char *vertical, const char *pchar)
{
    return put("setup %s,%s,%s,%s,%s,%s,%s", width, height, speed, density, sensor, vertical, pchar);
}

int clearbuffer(void) { return put("clearbuffer"); }

int barcode(const char *x, const char *y, const char *code_type, const char *height, const char *readable,
            const char *rotation, const char *narrow, const char *wide, const char *code)
{
    return put("barcode %s,%s,%s,%s,%s,%s,%s,%s,%s", x, y, code_type, height, readable, rotation, narrow, wide, code);
}

int printerfont(const char *x, const char *y, const char *font_name, const char *rotation,
                const char *xmul, const char *ymul, const char *content)
{
    return put("printerfont %s,%s,%s,%s,%s,%s,%s", x, y, font_name, rotation, xmul, ymul, content);
}

int windowsfont(int x, int y, int font_height, int rotation, int font_style, int font_underline,
                const char *face_name, const char *content)
{
    return put("windowsfont %d,%d,%d,%d,%d,%d,%s,%s", x, y, font_height, rotation, font_style, font_underline, face_name, content);
}

int sendcommand(const char *command) { return put("sendcommand %s", command); }

int downloadpcx(const char *file_name, const char *image_name) { return put("downloadpcx %s,%s", file_name, image_name); }

int printlabel(const char *sets, const char *copies) { return put("printlabel %s,%s", sets, copies); }

int formfeed(void) { return put("formfeed"); }

int nobackfeed(void) { return put("nobackfeed"); }
