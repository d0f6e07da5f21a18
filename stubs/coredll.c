/* Stand-in for Windows CE's CoreDll.DLL, which Logicard.Sound calls for PlaySound.
 * No sound device is here, so it plays nothing and reports success. */
int PlaySound(const char *sound, void *module, int flags)
{
	return 1;
}
