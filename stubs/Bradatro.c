/* Stand-in for Bradatro.exe, the main program that EltaNia keeps current: it runs until killed. */
#include <unistd.h>
int main(void) { for (;;) pause(); }
