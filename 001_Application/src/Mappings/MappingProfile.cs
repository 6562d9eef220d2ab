/*
 * AutoMapper profile with one constructor. It turns commands into the request and parameter types,
 * turns those into Taxpayer, TaxAgent, AdhocReg and related entities, and turns lookup and agent
 * entities into DTOs. Each CreateMap matches properties by name, so a destination member with no
 * same-named source stays at its default. The ForMember lines cover the members whose names
 * differ. Calling Map for a type pair that has no CreateMap throws at runtime.
 */
using Application.Commands;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Models;
using AutoMapper;
using Domain.Entities;
using Domain.Entities.TaxAgents;

namespace Application.Mappings
{
    /// <summary>
    /// The maps that the handlers' and the entity manager's _mapper.Map calls need.
    /// </summary>
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<CreateCorporatePayerCommand, CorporatePayerRequest>();
            CreateMap<CreateCorporatePayerSelfServiceCommand, RegisterAgentParameters>();
            CreateMap<ApproveTaxAgentRegistrationCommand, RegisterAgentParameters>();
            CreateMap<CreateOthersPayerCommand, OthersPayerRequest>();
            CreateMap<SearchPayerRecordCommand, SearchParameters>();
            CreateMap<SearchAgentRecordCommand, SearchParameters>();

            CreateMap<CorporatePayerRequest, TaxAgent>();
            // CorporatePayerRequest has no OrganizationName or MobileLine, so the company name and
            // contact phone are routed to them here.
            CreateMap<CorporatePayerRequest, Taxpayer>()
                .ForMember(d => d.OrganizationName, o => o.MapFrom(s => s.CompanyName))
                .ForMember(d => d.MobileLine, o => o.MapFrom(s => s.ContactPhoneNo));
            CreateMap<RegisterEmployerReturnsDto, TaxAgent>();
            CreateMap<RegisterEmployerReturnsDto, Address>();
            CreateMap<RegisterEmployerReturnsDto, Organizatiocontact>();
            CreateMap<RegisterEmployerReturnsDto, ContactPerson>();
            CreateMap<RegisterEmployerDto, AdhocReg>();
            CreateMap<OthersPayerDto, AdhocReg>();
            // TaxPayerTemp keeps the email and FENROTOR TIN under other names; without these two
            // lines, Email and FENROTORTin would stay null on Taxpayer.
            CreateMap<TaxPayerTemp, Taxpayer>()
                .ForMember(d => d.Email, o => o.MapFrom(s => s.EmailAddress))
                .ForMember(d => d.FENROTORTin, o => o.MapFrom(s => s.EmployeeFENROTORTin));
            CreateMap<TaxPayerTemp, Address>();
            CreateMap<CreateIndividualPayerCommand, Taxpayer>();

            CreateMap<State, StateDto>();
            CreateMap<Country, CountryDto>();
            CreateMap<Lga, LgaDto>();
            CreateMap<Town, TownDto>();
            // The source and destination names differ for the SBBA flag and for the ownership id,
            // so each is wired explicitly.
            CreateMap<BusinessType, BusinessTypeDto>().ForMember(d => d.SbbaApproved, o => o.MapFrom(s => s.ApprovedSbbaBusiness));
            CreateMap<BusinessOwnship, BusinessOwnshipDto>().ForMember(d => d.BusinessOwnshipCode, o => o.MapFrom(s => s.BusinessOwnshipID));
            // Both agent DTOs expose TaxAgentUtin while the entities store TaxAgentTin, so the
            // same rename is repeated for each map.
            CreateMap<TaxAgent, TaxAgentDto>().ForMember(d => d.TaxAgentUtin, o => o.MapFrom(s => s.TaxAgentTin));
            CreateMap<TaxAgentRegistrationRequest, TaxAgentRegistrationRequestDto>();
            CreateMap<TaxAgentRegistrationRequest, ViewTaxAgentDto>().ForMember(d => d.TaxAgentUtin, o => o.MapFrom(s => s.TaxAgentTin));
        }
    }
}
