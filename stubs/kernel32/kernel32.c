/*
 * Stand-in for the two Windows kernel32 functions that PrinterInfo calls through
 * [DllImport("kernel32")]. Built into libkernel32.so by src/GarderioPrinterSDK.csproj.
 * A caller makes the handle with Marshal.AllocHGlobal, which is fixed memory.
 */

/* Fixed memory: the handle is the pointer. */
void *GlobalLock(void *hMem)
{
	return hMem;
}

/* Nothing stays locked, so there is nothing to release. */
int GlobalUnlock(void *hMem)
{
	(void)hMem;
	return 0;
}
