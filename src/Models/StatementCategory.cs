/*
 * Groups a list of statements under one category name.
 */
using System.Collections.Generic;

namespace DrameMex.Mobile.Models
{
    public class StatementCategory
    {
        public string CategoryName { get; set; }
        public List<Statement> Statements { get; set; }
    }
}
