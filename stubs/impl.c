/* Stand-in for the 3ds Max plug-in's native side, "impl": each callback prints what it got and
   answers as a user would; malloc comes from the C library that this links. */
#include <stdio.h>

#define SAY(...) (printf(__VA_ARGS__), fflush(stdout))

static int lastDialog = 0;

void mogCallbackCommandEvent(int command)
{
   SAY("CommandEvent %d\n", command);
}

unsigned char mogCallbackCommandProcess(int command)
{
   SAY("CommandProcess %d\n", command);
   return 1;
}

int mogCallbackDialogInit(const char *title, const char *message, const char *button)
{
   SAY("DialogInit %d %s: %s [%s]\n", ++lastDialog, title, message, button);
   return lastDialog;
}

void mogCallbackDialogUpdate(int id, int percent, const char *description)
{
   SAY("DialogUpdate %d %d%% %s\n", id, percent, description);
}

unsigned char mogCallbackDialogProcess(int id)
{
   SAY("DialogProcess %d\n", id);
   return 1;
}

int mogCallbackModalDialogProcess(int id)
{
   SAY("ModalDialogProcess %d\n", id);
   return 0;
}

void mogCallbackDialogKill(int id)
{
   SAY("DialogKill %d\n", id);
}
