/*
 * Gives display text for ProtocoloBalanza values, taken from their Description attribute or else
 * the enum name. It builds combo items for every value, including DIAGNOSTICO, and turns the
 * stored text back into the enum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace FacturacionWindows
{
    public static class ProtocoloBalanzaHelper
    {
        public static string ObtenerDescripcion(ProtocoloBalanza protocolo)
        {
            FieldInfo campo = typeof(ProtocoloBalanza).GetField(protocolo.ToString());
            // Undefined numeric values have no field and fall back to ToString.
            if (campo == null) return protocolo.ToString();

            DescriptionAttribute atributo = campo.GetCustomAttribute<DescriptionAttribute>();
            return atributo != null ? atributo.Description : protocolo.ToString();
        }

        public static string ObtenerEtiquetaCompleta(ProtocoloBalanza protocolo)
        {
            // Puts the description first and the name in brackets, for example "Desc
            // [ESTANDAR_ST_GS]".
            return ObtenerDescripcion(protocolo) + " [" + protocolo.ToString() + "]";
        }

        public static List<ItemProtocoloBalanza> ObtenerItemsParaCombo()
        {
            return Enum.GetValues(typeof(ProtocoloBalanza))
                .Cast<ProtocoloBalanza>()
                .Select(p => new ItemProtocoloBalanza
                {
                    Valor = p,
                    Etiqueta = ObtenerEtiquetaCompleta(p)
                })
                .ToList();
        }

        public static ProtocoloBalanza? ParsearDesdeBD(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor)) return null;

            // TryParse is case-sensitive and also accepts numeric text, so IsDefined rejects
            // numbers such as "99" that name no member. Blank or unknown text returns null.
            if (Enum.TryParse<ProtocoloBalanza>(valor, out var parsed) && Enum.IsDefined(typeof(ProtocoloBalanza), parsed))
                return parsed;

            return null;
        }
    }

    public class ItemProtocoloBalanza
    {
        public ProtocoloBalanza Valor { get; set; }
        public string Etiqueta { get; set; }
        public override string ToString() => Etiqueta;
    }
}
