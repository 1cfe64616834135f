public enum PaymentType
{
    none,
    google,
    apple,
    suntech
}
