/*
 * Processes an individual taxpayer registration through the entity manager and returns a new
 * string response with the same success flag.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Wrappers;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public class CreateTaxPayerIndividualCommandHandler : IHandlerWrapper<CreateTaxPayerIndividualCommand, string>
    {
        public CreateTaxPayerIndividualCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        private readonly IEntityManager _entityManager;

        public async Task<Response<string>> Handle(CreateTaxPayerIndividualCommand request, CancellationToken cancellationToken)
        {
            
            Response<string> result = await _entityManager.ProcessIndividualPayerRegistrationAsync(request, cancellationToken);
            // The message moves into data: on failure "TIN exists" becomes "Transaction
            // Unsuccessful: TIN exists", and on success a null message becomes empty.
            return new Response<string>(data: result.Succeeded == false ? $"Transaction Unsuccessful: {result.Message}" : result.Message ?? "",
                succeeded: result.Succeeded);
        }
    }
}
