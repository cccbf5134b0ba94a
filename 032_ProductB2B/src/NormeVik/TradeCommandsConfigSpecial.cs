/*
 * Adds nothing to TradeCommandsConfig; the factory returns it as this edition's trade command
 * config.
 */
namespace Product.B2B.NormeVik;


internal class TradeCommandsConfigSpecial : TradeCommandsConfig {}
