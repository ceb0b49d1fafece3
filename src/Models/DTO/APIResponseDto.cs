/*
 * Wraps an API result of type T, and HasError is true whenever Error is non-null.
 */
namespace DrameMex.Mobile.Models.DTO
{
    public class APIResponseDto<T>
    {
        public T Result { get; set; }
        public bool HasError => Error != null;
        public APIErrorResultModel Error {  get; set; }
    }
}
