/*
 * Helpers for building the Danish SAF-T report. They supply a price-inquiry list that is never
 * empty, map users to employee records, and add up amounts and counts per closing key. Report
 * elements for a closing are merged through ListExtension.AddOrUpdate, by Key or by Key plus
 * employee, so a repeated key adds to one entry instead of creating a duplicate.
 */
using System.Security.Cryptography;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Denmark;

public partial class SaftGenerator
{
    private auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry[] _getReportPriceInquiries(
        auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry[] array)
    {
        // A null or empty input is replaced by one placeholder entry (group NONE, amount 0, number
        // "0"); a non-empty array is returned as given.
        if (array == null || array.Length == 0)
        {
            return new[]
            {
                new auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry
                { priceInquiryGroup = "NONE", priceInquiryAmnt = 0, priceInquiryNum = "0" }
            };
        }

        return array;
    }

    private auditfileCompanyEmployeesEmployee _MapUser(User user)
    {
        var mappedUser = new auditfileCompanyEmployeesEmployee { empID = user.Id };
        // A missing first or last name falls back to Caption, so a user with only a Caption gets
        // it in both fields; a missing entry date becomes DateTime.MinValue.
        mappedUser.firstName = string.IsNullOrEmpty(user.FirstName) ? user.Caption : user.FirstName;
        mappedUser.surName = string.IsNullOrEmpty(user.LastName) ? user.Caption : user.LastName;
        mappedUser.dateOfEntry = user.DateOfEntry?.DateTime ?? DateTime.MinValue;
        return mappedUser;
    }

    private void _AddReportElementValue(Dictionary<string, List<ReportElement>> reportElements, string closingKey,
        string key, decimal amount, decimal number)
    {
        // Each amount is rounded to 2 decimals before it is added, using Math.Round's default
        // to-even midpoint rule: adding 10.004 and then 5.006 stores 10.00 + 5.01 = 15.01. Number
        // is summed unrounded.
        reportElements.AddOnlyNew(closingKey, new List<ReportElement>()).AddOrUpdate(
            new ReportElement { Key = key, Amount = Math.Round(amount, 2), Number = number }, type => type.Key,
            (existingElement, newElement) =>
            {
                existingElement.Amount += newElement.Amount;
                existingElement.Number += newElement.Number;
            });
    }

    private void _AddReportElementValueEmployee(Dictionary<string, List<ReportElementEmployee>> reportElements,
        string closingKey,
        string employeeKey, string key, decimal amount, decimal number)
    {
        reportElements.AddOnlyNew(closingKey, new List<ReportElementEmployee>()).AddOrUpdate(
            new ReportElementEmployee
            {
                Key = key, EmployeeKey = employeeKey, Amount = Math.Round(amount, 2),
                Number = number
            }, type => type.CombinedKey,
            (existingElement, newElement) =>
            {
                existingElement.Amount += newElement.Amount;
                existingElement.Number += newElement.Number;
            });
    }
}

public static class ListExtension
{
    public static void AddOrUpdate<TElement>(this List<TElement> list, TElement newElement,
        Func<TElement, string> keyPredicate, Action<TElement, TElement> update)
    {
        // This is a linear scan with ordinal string equality on the derived keys. Only the first
        // match is updated, and a key not yet present (including on an empty list) appends
        // newElement itself.
        var element = list.FirstOrDefault(f => keyPredicate(f) == keyPredicate(newElement)); 
        if (element != null)
        {
            update(element, newElement);
        }
        else
        {
            list.Add(newElement);
        }
    }
}

public class AmountNumber
{
    public decimal Amount { get; set; }
    public decimal Number { get; set; }
}

public class ReportElement : AmountNumber
{
    public string Key { get; set; }
}
public class ReportElementEmployee : ReportElement
{
    public string EmployeeKey { get; set; }
    /// <summary>
    /// Merging key for employee elements: Key CASH with EmployeeKey 7 gives CASH_7, so the same Key
    /// for different employees stays separate.
    /// </summary>
    public string CombinedKey => Key + "_" + EmployeeKey;
}
