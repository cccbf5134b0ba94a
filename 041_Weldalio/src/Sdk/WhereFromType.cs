// WhereFromType is the name the newer callers give where_from_type (the same navigation sources).
global using WhereFromType = Weldalio.Sdk.where_from_type;
