/* Stand-in for the Windows host's shell32.dll off Windows: SHChangeNotify, which 039's ShellDriveVisbilityService
   calls to tell Explorer that a drive was hidden or shown. There is no Explorer here: it does nothing. */
void SHChangeNotify(int eventId, unsigned int flags, const void *item1, const void *item2)
{
    (void)eventId;
    (void)flags;
    (void)item1;
    (void)item2;
}
