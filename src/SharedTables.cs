/*
 * Three static Hashtables shared within the assembly; they stay null until assigned.
 */
using System.Collections;

class SharedTables
{
    internal static Hashtable FirstTable;
    internal static Hashtable SecondTable;
    internal static Hashtable ThirdTable;
}
