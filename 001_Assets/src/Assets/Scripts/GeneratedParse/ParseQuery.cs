/*
 * Query builder for the REST client. Callers add field constraints and set limit, order and count;
 * GenerateHash then turns these into the table that ParseInterface.Query encodes as the JSON body.
 * Equal constraints become plain values under where, and the other comparisons become operator
 * keys nested under their field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum ParseQueryComparison
{
    Equal,
    NotEqual,
    LessThan,
    LessThanOrEqual,
    GreaterThan,
    GreaterThanOrEqual,
    In,
    NotIn,
    Exists
}

public class ParseQueryConstraint
{
    public string variable;
    public ParseQueryComparison comparison;
    public object value;
}

public class ParseQuery
{
    public List<ParseQueryConstraint> constraints = new List<ParseQueryConstraint>();
    /// <summary>
    /// When empty, no order key is sent; a leading minus, as in -createdAt, sorts in descending
    /// order.
    /// </summary>
    public string order = string.Empty;
    /// <summary>
    /// -1 leaves the limit out of the query; 0 and any larger value is sent.
    /// </summary>
    public int limit = -1;
    public bool count;

    public void AddConstraint(string variable, ParseQueryComparison comparison, object value)
    {
        ParseQueryConstraint constraint = new ParseQueryConstraint();
        constraint.variable = variable;
        constraint.comparison = comparison;
        constraint.value = value;
        constraints.Add(constraint);
    }

    public Hashtable GenerateHash()
    {

        Hashtable h = new Hashtable();
        if (limit >= 0)
        {
            h.Add("limit", limit);
        }

        if (!string.IsNullOrEmpty(order))
        {
            h.Add("order", order);
        }

        if (count)
        {
            // Sent as 1 rather than true.
            h.Add("count", 1);
        }

        if (constraints.Count > 0)
        {
            Hashtable whereHash = new Hashtable();
            h.Add("where", whereHash);

            foreach (ParseQueryConstraint constraint in constraints)
            {
                string jsonComparison = string.Empty;
                switch (constraint.comparison)
                {
                    case ParseQueryComparison.Equal: jsonComparison = string.Empty; break;
                    case ParseQueryComparison.NotEqual: jsonComparison = "$ne"; break;
                    case ParseQueryComparison.LessThan: jsonComparison = "$lt"; break;
                    case ParseQueryComparison.LessThanOrEqual: jsonComparison = "$lte"; break;
                    case ParseQueryComparison.GreaterThan: jsonComparison = "$gt"; break;
                    case ParseQueryComparison.GreaterThanOrEqual: jsonComparison = "$gte"; break;
                    case ParseQueryComparison.In: jsonComparison = "$in"; break;
                    case ParseQueryComparison.NotIn: jsonComparison = "$nin"; break;
                    case ParseQueryComparison.Exists: jsonComparison = "$exists"; break;
                }

                // Equal stores the value directly, replacing anything already stored under that
                // field.
                if (string.IsNullOrEmpty(jsonComparison))
                {
                    whereHash[constraint.variable] = constraint.value;
                }
                else
                {
                    // Operators on the same field share one nested table: GreaterThan 10 followed
                    // by LessThan 20 on score gives where {score: {$gt: 10, $lt: 20}}. An operator
                    // added after an Equal on the same field replaces the plain value, because
                    // that value is not a Hashtable.
                    Hashtable comparisonHash = whereHash[constraint.variable] as Hashtable ?? new Hashtable();
                    whereHash[constraint.variable] = comparisonHash;
                    comparisonHash[jsonComparison] = constraint.value;
                }
            }
        }

        return h;
    }
}
