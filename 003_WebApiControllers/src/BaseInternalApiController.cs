/*
 * Abstract base for controllers under the api/reg route. It resolves the mediator and entity
 * manager from the request's service provider on first access and caches each in its field for the
 * rest of that controller instance's lifetime.
 */
using Application.Interfaces;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace WebApi.Controllers
{
    [ApiController]
    [Route("api/reg")]
    public abstract class BaseInternalApiController : ControllerBase
    {
        private IMediator _mediator;
        private IEntityManager _entityManager;

        protected IMediator Mediator => _mediator ?? (_mediator = HttpContext.RequestServices.GetService<IMediator>());
        protected IEntityManager IEntityManager => _entityManager ?? (_entityManager = HttpContext.RequestServices.GetService<IEntityManager>());
    }
}
