// Stand-in for CFDlibSerializer.Entities.Nomina12 (the maker's payroll 1.2 entities): plain classes that part 005 fills by hand.
using System;
using System.Collections.Generic;

namespace CFDlibSerializer.Entities.Nomina12
{
    public class NominaEntity
    {
        public NominaEntity()
        {
            OtrosPagos = new List<OtroPagoEntity>();
            Incapacidades = new List<IncapacidadEntity>();
        }
        public string Version { get; set; }
        public string TipoNomina { get; set; }
        public DateTime FechaPago { get; set; }
        public DateTime FechaInicialPago { get; set; }
        public DateTime FechaFinalPago { get; set; }
        public decimal NumDiasPagados { get; set; }
        public decimal TotalPercepciones { get; set; }
        public decimal TotalDeducciones { get; set; }
        public decimal TotalOtrosPagos { get; set; }
        public EmisorEntity Emisor { get; set; }
        public ReceptorEntity Receptor { get; set; }
        public PercepcionesEntity Percepciones { get; set; }
        public DeduccionesEntity Deducciones { get; set; }
        public List<OtroPagoEntity> OtrosPagos { get; set; }
        public List<IncapacidadEntity> Incapacidades { get; set; }
    }

    public class EmisorEntity
    {
        public EmisorEntity() { EntidadSNCF = new EntidadSNCFEntity(); }
        public string Curp { get; set; }
        public string RegistroPatronal { get; set; }
        public string RfcPatronOrigen { get; set; }
        public EntidadSNCFEntity EntidadSNCF { get; set; }
    }

    public class EntidadSNCFEntity
    {
        public string OrigenRecurso { get; set; }
        public decimal MontoRecursoPropio { get; set; }
    }

    public class ReceptorEntity
    {
        public ReceptorEntity() { SubContrataciones = new List<SubContratacionEntity>(); }
        public string Curp { get; set; }
        public string NumSeguridadSocial { get; set; }
        public DateTime FechaInicioRelLaboral { get; set; }
        public string Antigüedad { get; set; }
        public string TipoContrato { get; set; }
        public string Sindicalizado { get; set; }
        public string TipoJornada { get; set; }
        public string TipoRegimen { get; set; }
        public string NumEmpleado { get; set; }
        public string Departamento { get; set; }
        public string Puesto { get; set; }
        public string RiesgoPuesto { get; set; }
        public string PeriodicidadPago { get; set; }
        public string Banco { get; set; }
        public string CuentaBancaria { get; set; }
        public decimal SalarioBaseCotApor { get; set; }
        public decimal SalarioDiarioIntegrado { get; set; }
        public string ClaveEntFed { get; set; }
        public List<SubContratacionEntity> SubContrataciones { get; set; }
    }

    public class SubContratacionEntity
    {
        public string RfcLabora { get; set; }
        public decimal PorcentajeTiempo { get; set; }
    }

    public class PercepcionesEntity
    {
        public PercepcionesEntity() { Percepciones = new List<PercepcionEntity>(); }
        public decimal TotalSueldos { get; set; }
        public decimal TotalSeparacionIndemnizacion { get; set; }
        public decimal TotalJubilacionPensionRetiro { get; set; }
        public decimal TotalGravado { get; set; }
        public decimal TotalExento { get; set; }
        public List<PercepcionEntity> Percepciones { get; set; }
        public JubilacionPensionRetiroEntity JubilacionPensionRetiro { get; set; }
        public SeparacionIndemnizacionEntity SeparacionIndemnizacion { get; set; }
    }

    public class PercepcionEntity
    {
        public PercepcionEntity() { HorasExtra = new List<HorasExtraEntity>(); }
        public string TipoPercepcion { get; set; }
        public string Clave { get; set; }
        public string Concepto { get; set; }
        public decimal ImporteGravado { get; set; }
        public decimal ImporteExento { get; set; }
        public AccionesOTitulosEntity AccionesOTitulos { get; set; }
        public List<HorasExtraEntity> HorasExtra { get; set; }
    }

    public class AccionesOTitulosEntity
    {
        public decimal ValorMercado { get; set; }
        public decimal PrecioAlOtorgarse { get; set; }
    }

    public class HorasExtraEntity
    {
        public int Dias { get; set; }
        public string TipoHoras { get; set; }
        public int HorasExtra { get; set; }
        public decimal ImportePagado { get; set; }
    }

    public class JubilacionPensionRetiroEntity
    {
        public decimal TotalUnaExhibicion { get; set; }
        public decimal TotalParcialidad { get; set; }
        public decimal MontoDiario { get; set; }
        public decimal IngresoAcumulable { get; set; }
        public decimal IngresoNoAcumulable { get; set; }
    }

    public class SeparacionIndemnizacionEntity
    {
        public decimal TotalPagado { get; set; }
        public int NumAñosServicio { get; set; }
        public decimal UltimoSueldoMensOrd { get; set; }
        public decimal IngresoAcumulable { get; set; }
        public decimal IngresoNoAcumulable { get; set; }
    }

    public class DeduccionesEntity
    {
        public DeduccionesEntity() { Deducciones = new List<DeduccionEntity>(); }
        public decimal TotalOtrasDeducciones { get; set; }
        public decimal TotalImpuestosRetenidos { get; set; }
        public List<DeduccionEntity> Deducciones { get; set; }
    }

    public class DeduccionEntity
    {
        public string TipoDeduccion { get; set; }
        public string Clave { get; set; }
        public string Concepto { get; set; }
        public decimal Importe { get; set; }
    }

    public class OtroPagoEntity
    {
        public string TipoOtroPago { get; set; }
        public string Clave { get; set; }
        public string Concepto { get; set; }
        public decimal Importe { get; set; }
        public SubsidioAlEmpleoEntity SubsidioAlEmpleo { get; set; }
        public CompensacionSaldosAFavorEntity CompensacionSaldosAFavor { get; set; }
    }

    public class SubsidioAlEmpleoEntity
    {
        public decimal SubsidioCausado { get; set; }
    }

    public class CompensacionSaldosAFavorEntity
    {
        public decimal SaldoAFavor { get; set; }
        public int Año { get; set; }
        public decimal RemanenteSalFav { get; set; }
    }

    public class IncapacidadEntity
    {
        public int DiasIncapacidad { get; set; }
        public string TipoIncapacidad { get; set; }
        public decimal ImporteMonetario { get; set; }
    }
}
