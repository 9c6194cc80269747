/*
 * Classifies what a document position records. Each member has a data contract label "[n] = Name"
 * that repeats its fixed number, and the numbers jump from 7 to 10 and from 11 to 90.
 */
using System;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model
{
    [DataContract]
    public enum BusinessTransactionType
    {
        [EnumMember(Value = "[0] = " + nameof(Revenue))]
        Revenue = 0,
        /// <summary>
        /// Still numbered 1; removing it would break reading values that carry 1.
        /// </summary>
        [Obsolete("No longer used, used Discount on position instead. Only for backward compatibility.")]
        [EnumMember(Value = "[1] = " + nameof(Discount))]
        Discount = 1,
        [EnumMember(Value = "[2] = " + nameof(DepositOnEmpties))]
        DepositOnEmpties = 2,
        [EnumMember(Value = "[3] = " + nameof(SinglePurposeVoucher))]
        SinglePurposeVoucher = 3,
        [EnumMember(Value = "[4] = " + nameof(MultiPurposeVoucher))]
        MultiPurposeVoucher = 4,
        [EnumMember(Value = "[5] = " + nameof(Tip))]
        Tip = 5,
        [EnumMember(Value = "[6] = " + nameof(CompanyTip))]
        CompanyTip = 6,
        [EnumMember(Value = "[7] = " + nameof(Deposit))]
        Deposit = 7,
        [EnumMember(Value = "[10] = " + nameof(PayOut))]
        PayOut = 10,
        [EnumMember(Value = "[11] = " + nameof(PayIn))]
        PayIn = 11,
        /// <summary>
        /// Values from 90 on cover cash movements and grants.
        /// </summary>
        [EnumMember(Value = "[90] = " + nameof(MoneyTransfer))]
        MoneyTransfer = 90,
        [EnumMember(Value = "[91] = " + nameof(CashDifference))]
        CashDifference = 91,
        [EnumMember(Value = "[92] = " + nameof(GrantGenuine))]
        GrantGenuine = 92,
        [EnumMember(Value = "[93] = " + nameof(GrantUnreal))]
        GrantUnreal = 93
    }

}
