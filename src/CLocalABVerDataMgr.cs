/*
 * Holder for the local asset bundle version list; nothing fills or reads it yet.
 */
public class CLocalABVerDataMgr
{
}
