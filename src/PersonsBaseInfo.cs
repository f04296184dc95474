/*
 * Holds a person's ID and full name, plus a company and a category, each kept both as a number and
 * as text.
 */
namespace PrineVio
{
    public struct PersonsBaseInfo
    {
        public int ID;
        public string FullName;
        public int ComID;
        public string ComName;
        public int CategoryNumeric;
        public string CategoryString;
    }
}
