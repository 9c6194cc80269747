namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    /// <summary>
    /// The numbering starts at 1, so 0 matches no payment type.
    /// </summary>
    public enum LithuaniaPaymentType
    {
        /// <summary>
        /// Grynieji
        /// </summary>
        Cash = 1,

        /// <summary>
        /// Debetinė / kreditinė kortelė
        /// </summary>
        DebitOrCreditCard = 2,

        /// <summary>
        /// Kita mokėjimo kortelė (UAB „Papildomas limitas“)
        /// </summary>
        OtherPaymentCard = 3,

        /// <summary>
        /// Kuponai
        /// </summary>
        Vouchers = 4,

        /// <summary>
        /// Pašto perlaida
        /// </summary>
        MoneyOrder = 5,

        /// <summary>
        /// Sveikatos draudimo kompensacija
        /// </summary>
        HealthInsuranceReimbursment = 6,

        /// <summary>
        /// Valstybės biudžeto kompensacija
        /// </summary>
        StateBudgetReimbursement = 7,

        /// <summary>
        /// Kriptovaliuta
        /// </summary>
        CryptoCurrency = 8,

        /// <summary>
        /// Kitas
        /// </summary>
        Other = 9,

        /// <summary>
        /// Apvalinimai
        /// </summary>
        Rounding = 10
    }
}
