/*
 * Stand-in for the localisation plug-in, not the plug-in itself: the screen scripts only import its
 * namespace.
 */
namespace SmartLocalization
{
}
