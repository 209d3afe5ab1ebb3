/*
 * Drives the strategic plan model's action plans, task trees, task editing and budgets, checking
 * screen text, page types and the records in Servidor.Store. Tests reach a plan through AbrePlan
 * and read or change tasks through Tarea, which hands back the store's own records. A change made
 * before or during a test is therefore what the app loads, or must reject. Avisos collects
 * warnings only from the point where each test calls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace ZendaRa.Tests
{
    public class PlanesTests : Arranque
    {
        /// <summary>
        /// Logs in as the given user and opens the named plan from the strategic plan model's
        /// action plans tree.
        /// </summary>
        Phone AbrePlan(string plan, string usuario = "admin")
        {
            var telefono = IniciaConSesion(usuario);
            telefono.Tap("Plan Estratégico 2026");
            telefono.Tap("Planes de Acción");
            telefono.Tap(plan);
            return telefono;
        }

        /// <summary>
        /// Returns the store's own task record by its lowercase "id", so setting a field changes
        /// the data the app reads. First throws if no task has that id.
        /// </summary>
        JObject Tarea(string id) => (JObject)Servidor.Store["tareas"].First(t => (string)t["id"] == id);

        [Fact]
        public void ElArbolDePlanesMuestraCategoriasYPlanesYBuscaPorNombre()
        {
            var telefono = IniciaConSesion();
            var avisos = Avisos(telefono);
            telefono.Tap("Gestión Operativa");
            telefono.Tap("Planes de Acción");
            // Gestión Operativa has no plans, so tapping its section only raises this warning.
            Assert.Contains("El modelo no tiene planes de acción.", avisos);

            telefono.Tap("Plan Estratégico 2026");
            telefono.Tap("Planes de Acción");
            var pantalla = telefono.Screen();
            Assert.Contains("Proyectos 2026", pantalla);
            // A plan line shows its name, progress with one decimal, and start and end dates as
            // dd/MM/yyyy.
            Assert.Contains("Expansión comercial | 45.0% | 05/01/2026 - 20/12/2030", pantalla);
            Assert.Contains("Programa de fidelización | 30.0% | 02/02/2026 - 30/11/2026", pantalla);

            telefono.Type(3, "fideli");
            pantalla = telefono.Screen();
            Assert.DoesNotContain("Expansión comercial", pantalla);
            telefono.Tap("Programa de fidelización");
            Assert.Equal("PlanesDetalle", telefono.CurrentPage.GetType().Name);
            Assert.Contains("Programa de fidelización", telefono.Screen());
        }

        [Fact]
        public void SinRedElArbolDePlanesOfreceReintentar()
        {
            var telefono = AbrePlan("Expansión comercial");
            // Going offline only after a plan is open means the failure comes from reloading the
            // tree on Back, not from login.
            telefono.Set("offline", "1");
            telefono.Back();
            Assert.Contains("No fue posible obtener los planes de acción", telefono.Screen());
            telefono.Set("offline", null);
            telefono.Tap("Reintentar");
            Assert.Contains("Expansión comercial", telefono.Screen());
        }

        [Fact]
        public void UnPlanMuestraSuArbolDeTareasYAbreHojasOPadresAlMantener()
        {
            var telefono = AbrePlan("Expansión comercial");
            var pantalla = telefono.Screen();
            Assert.Contains("45.0%", pantalla);
            Assert.Contains("05/01/2026 - 20/12/2030", pantalla);
            // Task lines show progress with two decimals, unlike the plan's one.
            Assert.Contains("Estudio de mercado | 70.00% | 05/01/2026 - 30/04/2026", pantalla);
            Assert.Contains("Encuestas a clientes | 100.00% | 05/01/2026 - 27/02/2026", pantalla);
            Assert.Contains("Apertura de la sucursal norte | 20.00% | 04/05/2026 - 18/12/2030", pantalla);

            telefono.Type(8, "encuestas");
            pantalla = telefono.Screen();
            Assert.Contains("Encuestas a clientes", pantalla);
            Assert.DoesNotContain("Apertura de la sucursal norte", pantalla);
            // The filter is cleared so Estudio de mercado can be tapped. A parent task opens
            // another PlanesDetalle with its children, while a leaf task opens PlanesTareas.
            telefono.Type(8, "");
            telefono.Tap("Estudio de mercado");
            Assert.Equal("PlanesDetalle", telefono.CurrentPage.GetType().Name);
            telefono.Tap("Encuestas a clientes");
            Assert.Equal("PlanesTareas", telefono.CurrentPage.GetType().Name);
            Assert.Contains("Encuestas a clientes", telefono.Screen());

            telefono.Back();
            // Reads the entry number from the task's screen line and holds it. For a line like
            // "[7] Estudio de mercado | ...", Split on '[' and ']' gives "", "7", ..., so index 1
            // is "7". Holding a parent task opens it with editing disabled.
            telefono.Hold(int.Parse(telefono.Screen().Split('\n').First(l => l.Contains("Estudio de mercado")).Split('[', ']')[1]));
            pantalla = telefono.Screen();
            Assert.Contains("Estudio de mercado", pantalla);
            Assert.Contains("Editar (disabled)", pantalla);
        }

        [Fact]
        public void SiLasTareasFallanSeReintentanDesdeSuSeccion()
        {
            // A start date that cannot be parsed makes the task load fail; restoring a valid one
            // before Reintentar lets the tasks load.
            Tarea("1")["inicio"] = "sin fecha";
            var telefono = AbrePlan("Expansión comercial");
            Assert.Contains("Ocurrió un problema al obtener las tareas.", telefono.Screen());
            Tarea("1")["inicio"] = "2026-01-05T08:00:00";
            telefono.Tap("Reintentar");
            Assert.Contains("Estudio de mercado | 70.00%", telefono.Screen());
        }

        [Fact]
        public void LosPlanesDeUnIndicadorSeListanYAbren()
        {
            var telefono = IniciaConSesion();
            telefono.Tap("Plan Estratégico 2026");
            telefono.Tap("Indicadores");
            telefono.Tap("Margen operativo");
            telefono.Tab("Planes");
            // Margen operativo has no linked plans, while Ingresos por ventas has two.
            Assert.Contains("No hay planes de acción asociados", telefono.Screen());

            telefono.Back();
            telefono.Tap("Ingresos por ventas");
            telefono.Tab("Planes");
            var pantalla = telefono.Screen();
            Assert.Contains("Expansión comercial", pantalla);
            Assert.Contains("Programa de fidelización", pantalla);
            telefono.Tap("Programa de fidelización");
            Assert.Equal("PlanesDetalle", telefono.CurrentPage.GetType().Name);
            Assert.Contains("Diseño del programa", telefono.Screen());
        }

        [Fact]
        public void UnaTareaMuestraSusCifrasYSuNota()
        {
            var telefono = AbrePlan("Expansión comercial");
            telefono.Tap("Apertura de la sucursal norte");
            var pantalla = telefono.Screen();
            // Task 4's record supplies both date ranges checked here, two day counts and its
            // weight.
            foreach (var dato in new[] { "20.00%", "04/05/2026 - 18/12/2030", "04/05/2026 - 30/10/2030", "1689 días", "49 días", "Peso:\n60" })
                Assert.Contains(dato, pantalla);
            telefono.Tap("Ver nota");
            Assert.Contains("Pendiente el permiso municipal.", telefono.Screen());

            telefono.Back();
            telefono.Back();
            telefono.Tap("Análisis de la competencia");
            // Ver nota appears only when a task has a note.
            Assert.DoesNotContain("Ver nota", telefono.Screen());
        }

        [Fact]
        public void EditarUnaTareaGuardaAvanceFechasYNotas()
        {
            var telefono = AbrePlan("Expansión comercial");
            telefono.Tap("Apertura de la sucursal norte");
            telefono.Tap("Editar");
            telefono.Tap("Cambiar cumplimiento");
            // Picker 15 is reused for progress, start and end; each value is confirmed with
            // Aceptar before the next button is tapped.
            telefono.Pick(15, "57");
            telefono.Tap("Aceptar");
            telefono.Tap("Cambiar fecha inicial");
            telefono.Pick(15, "2026-06-01");
            telefono.Tap("Aceptar");
            telefono.Tap("Cambiar fecha final");
            telefono.Pick(15, "2030-11-28");
            telefono.Tap("Aceptar");
            telefono.Type(12, "Permiso aprobado.");
            telefono.Tap("Aplicar cambios");

            var pantalla = telefono.Screen();
            Assert.Contains("57.00%", pantalla);
            Assert.Contains("01/06/2026 - 28/11/2030", pantalla);
            var tarea = Tarea("4");
            // Picked dates are stored with fixed times, 08:00 for the start and 17:00 for the end,
            // and shown back as 01/06/2026 - 28/11/2030.
            Assert.Equal(57, (double)tarea["cumplimiento"]);
            Assert.Equal("2026-06-01T08:00:00", (string)tarea["inicio"]);
            Assert.Equal("2030-11-28T17:00:00", (string)tarea["fin"]);
            Assert.Equal("Permiso aprobado.", (string)tarea["nota"]);
        }

        [Fact]
        public void ElAvanceSinCambiarSeEnviaConSusDecimales()
        {
            // Progress that the edit leaves untouched must be sent back as 57.5, not rounded, and
            // saving must not crash.
            Tarea("3")["cumplimiento"] = 57.5;
            var telefono = AbrePlan("Expansión comercial");
            telefono.Tap("Análisis de la competencia");
            telefono.Tap("Editar");
            telefono.Type(12, "Sin cambios en el avance.");
            telefono.Tap("Aplicar cambios");
            Assert.Empty(telefono.Crashes);
            Assert.Equal(57.5, (double)Tarea("3")["cumplimiento"]);
            Assert.Equal("Sin cambios en el avance.", (string)Tarea("3")["nota"]);
        }

        [Fact]
        public void LasFechasRealesSeAcotanEntreSi()
        {
            // The task ends today: the picker opens on the date it already holds.
            var hoy = DateTime.Today.ToString("dd/MM/yyyy");
            // Only the end date moves to today, keeping the 17:00 end time the app stores.
            Tarea("4")["fin"] = DateTime.Today.ToString("yyyy-MM-dd") + "T17:00:00";
            var telefono = AbrePlan("Expansión comercial");
            telefono.Tap("Apertura de la sucursal norte");
            telefono.Tap("Editar");
            telefono.Tap("Cambiar fecha final");
            telefono.Tap("Aceptar");
            Assert.Contains("Fecha final:\n" + hoy, telefono.Screen());
            telefono.Tap("Cambiar fecha inicial");
            // A start later than the end is clamped to the end, which is today. An end earlier
            // than the new start is then clamped to that start, again today.
            telefono.Pick(15, "2031-03-01");
            telefono.Tap("Aceptar");
            Assert.Contains("Fecha inicial:\n" + hoy, telefono.Screen());
            telefono.Tap("Cambiar fecha final");
            telefono.Pick(15, "2020-01-01");
            telefono.Tap("Aceptar");
            Assert.Contains("Fecha final:\n" + hoy, telefono.Screen());
        }

        [Fact]
        public void SinDerechoTareaPadreOPlanPropuestoNoSeEdita()
        {
            // The same user can edit one task of this plan but not another, so the right is
            // checked per task.
            var telefono = AbrePlan("Expansión comercial", "responsable");
            telefono.Tap("Encuestas a clientes");
            Assert.Contains("Editar (disabled)", telefono.Screen());
            telefono.Back();
            telefono.Tap("Análisis de la competencia");
            Assert.DoesNotContain("Editar (disabled)", telefono.Screen());

            telefono.Back();
            telefono.Back();
            // Warnings are collected only from here on, for the proposed plan.
            var avisos = Avisos(telefono);
            telefono.Tap("Programa de fidelización");
            telefono.Tap("Diseño del programa");
            telefono.Tap("Editar");
            // Programa de fidelización is in the proposed flow: Editar warns, and the form with
            // Aplicar cambios is never shown.
            Assert.Contains("No se puede editar el registro, ya que se encuentra dentro del flujo de propuestos.", avisos);
            Assert.DoesNotContain("Aplicar cambios", telefono.Screen());
        }

        [Fact]
        public void UnaMarcaDeTiempoVencidaMuestraElRechazo()
        {
            var telefono = AbrePlan("Expansión comercial");
            telefono.Tap("Apertura de la sucursal norte");
            var avisos = Avisos(telefono);
            telefono.Tap("Editar");
            // The stamp is changed in the store after the edit form opened, so the save carries an
            // older timestamp. The save is rejected and the stored note is kept.
            Tarea("4")["stamp"] = "0x00000000000400FF";
            telefono.Type(12, "Cambio tardío.");
            telefono.Tap("Aplicar cambios");
            Assert.Contains("No fue posible guardar los cambios realizados, ya que el registro fue modificado por otro usuario. Se cargará la información actualizada.", avisos);
            Assert.Equal("Pendiente el permiso municipal.", (string)Tarea("4")["nota"]);
        }

        [Fact]
        public void LosCambiosDeOtroUsuarioSeAvisanAlVolverAlPlanOAlPresupuesto()
        {
            var telefono = AbrePlan("Expansión comercial");
            var avisos = Avisos(telefono);
            // The plan's stamp changes before leaving the Plan tab, and the budget's before
            // leaving the Presupuesto tab. Returning to each reloads it and warns once, two
            // warnings in all.
            Servidor.Store["planes"][0]["timestamp"] = "0x00000000000300FF";
            telefono.Tab("Presupuestos");
            telefono.Tap("Presupuesto comercial");
            Servidor.Store["presupuestos"][0]["timestamp"] = "0x00000000000500FF";
            telefono.Tab("Responsables");
            telefono.Tab("Presupuesto");
            telefono.Back();
            telefono.Tab("Plan");
            Assert.Equal(2, avisos.Count(a => a == "Los datos fueron modificados por otro usuario, por lo que fueron actualizados."));
        }

        [Fact]
        public void LosPresupuestosMuestranArbolListaYCuentas()
        {
            var telefono = IniciaConSesion();
            telefono.Tap("Plan Estratégico 2026");
            telefono.Tap("Presupuestos");
            var pantalla = telefono.Screen();
            Assert.Contains("Presupuestos 2026", pantalla);
            // The budgets tree rounds progress to whole numbers, while the plan's Presupuestos tab
            // shows two decimals.
            Assert.Contains("Presupuesto comercial | 43%", pantalla);
            Assert.Contains("Presupuesto de mercadeo | 53%", pantalla);
            telefono.Tap("Presupuesto comercial");
            pantalla = telefono.Screen();
            // Amounts are in colones with "₡", dot thousand separators and comma decimals. The "]
            // " prefix pins account names and amounts to the start of their own numbered entries.
            foreach (var dato in new[] { "43.92%", "Colones", "₡12.750.000,00", "₡5.600.000,00", "₡3.250.000,00", "] Publicidad", "] ₡5.500.000,00", "] Alquiler de local", "] ₡1.500.000,00" })
                Assert.Contains(dato, pantalla);

            telefono.Tap(2);
            telefono.Tap("Planes de Acción");
            telefono.Tap("Expansión comercial");
            telefono.Tab("Presupuestos");
            pantalla = telefono.Screen();
            Assert.Contains("Presupuesto comercial | 43.92%", pantalla);
            Assert.Contains("Presupuesto de mercadeo | 53.41%", pantalla);
            telefono.Tap("Presupuesto de mercadeo");
            pantalla = telefono.Screen();
            // The second budget is in dollars and lists its own accounts.
            Assert.Contains("Dólares", pantalla);
            Assert.Contains("] Redes sociales", pantalla);

            telefono.Back();
            telefono.Tab("Plan");
            telefono.Tap("Análisis de la competencia");
            telefono.Tab("Presupuestos");
            // The task Análisis de la competencia has no linked budgets.
            Assert.Contains("No hay presupuestos asociados", telefono.Screen());
        }
    }
}
