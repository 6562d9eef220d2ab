/*
 * Issues a new payer UTIN for a merchant and payer type through GET. The entity manager is
 * resolved lazily from the request services and cached in the field. A null merchant code or a
 * payer type of 0 gives 400, and a null UTIN gives 404. Otherwise the UTIN is returned wrapped in
 * PayerUtin.
 */
using static Application.Dtos.InternalPayersDto;
using Application.Interfaces;

using Microsoft.AspNetCore.Mvc;


namespace WebApi.Controllers.v1
{
    [ApiController]
    [Route("GenerateSTIN/api/Generate")]
    public class GeneratePayerUtinController : ControllerBase
    {
        private IEntityManager _iEntityManager;
        protected IEntityManager IEntityManager => _iEntityManager ?? (_iEntityManager = HttpContext.RequestServices.GetService<IEntityManager>());



        [HttpGet("STINGenerate/{merchantCode}/{payerType}")]
        public async Task<IActionResult> IssuePayerUtinAsync(string merchantCode, int payerType)
        {
            if (merchantCode == null || payerType == 0)
            {
                return BadRequest("Request cant be null.");
            }

            // Note the argument order: payer type comes first, then merchant code, which is the
            // reverse of the route.
            var utin = await IEntityManager.GeneratePayerUtinAsync(payerType, merchantCode);

            if (utin is null)
            {
                return NotFound();
            }

            return Ok(new PayerUtin { Utin = utin});
        }

    }
}
