/*
 * Holder for the server's asset bundle version list; nothing fills or reads it yet.
 */
public class CServerABVerDataMgr
{
}
