// Stand-in for CFDlibSerializer.Entities.Nomina (the maker's payroll 1.1 entities): plain classes that part 005 fills by hand.
using System;
using System.Collections.Generic;

namespace CFDlibSerializer.Entities.Nomina
{
    public class NominaEntity
    {
        public NominaEntity()
        {
            PercepcionesEntity = new PercepcionesEntity();
            DeduccionesEntity = new DeduccionesEntity();
            IncapacidadEntity = new List<IncapacidadEntity>();
            HorasExtraEntity = new List<HoraExtraEntity>();
        }
        public string Version { get; set; }
        public string RegistroPatronal { get; set; }
        public string NumEmpleado { get; set; }
        public string Curp { get; set; }
        public int TipoRegimen { get; set; }
        public string NumSeguridadSocial { get; set; }
        public DateTime FechaPago { get; set; }
        public DateTime FechaInicialPago { get; set; }
        public DateTime FechaFinalPago { get; set; }
        public decimal NumDiasPagados { get; set; }
        public string Departamento { get; set; }
        public string Clabe { get; set; }
        public string Banco { get; set; }
        public DateTime FechaInicioRelLaboral { get; set; }
        public int Antiguedad { get; set; }
        public string Puesto { get; set; }
        public string TipoContrato { get; set; }
        public string TipoJornada { get; set; }
        public string PeriodicidadPago { get; set; }
        public decimal SalarioBaseCotApoor { get; set; }
        public string RiesgoPuesto { get; set; }
        public decimal SalarioDiarioIntegrado { get; set; }
        public PercepcionesEntity PercepcionesEntity { get; set; }
        public DeduccionesEntity DeduccionesEntity { get; set; }
        public List<IncapacidadEntity> IncapacidadEntity { get; set; }
        public List<HoraExtraEntity> HorasExtraEntity { get; set; }
    }

    public class PercepcionesEntity
    {
        public PercepcionesEntity() { PersepcionEntity = new List<PercepcionEntity>(); }
        public decimal TotalGravado { get; set; }
        public decimal TotalExento { get; set; }
        public List<PercepcionEntity> PersepcionEntity { get; set; }
    }

    public class PercepcionEntity
    {
        public string TipoPercepcion { get; set; }
        public string Clave { get; set; }
        public string Concepto { get; set; }
        public decimal ImporteGravado { get; set; }
        public decimal ImporteExento { get; set; }
    }

    public class DeduccionesEntity
    {
        public DeduccionesEntity() { DeduccionEntity = new List<DeduccionEntity>(); }
        public decimal TotalGravado { get; set; }
        public decimal TotalExento { get; set; }
        public List<DeduccionEntity> DeduccionEntity { get; set; }
    }

    public class DeduccionEntity
    {
        public string TipoDeduccion { get; set; }
        public string Clave { get; set; }
        public string Concepto { get; set; }
        public decimal ImporteGravado { get; set; }
        public decimal ImporteExento { get; set; }
    }

    public class IncapacidadEntity
    {
        public decimal DiasIncapacidad { get; set; }
        public int TipoIncapacidad { get; set; }
        public decimal Descuento { get; set; }
    }

    public class HoraExtraEntity
    {
        public int Dias { get; set; }
        public string TipoHoras { get; set; }
        public int HorasExtra { get; set; }
        public decimal ImportePagado { get; set; }
    }
}
