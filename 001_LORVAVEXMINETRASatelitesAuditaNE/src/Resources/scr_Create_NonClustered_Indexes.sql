IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_{0}_{1}' AND object_id = OBJECT_ID('{0}'))
CREATE NONCLUSTERED INDEX [IX_{0}_{1}] ON [dbo].[{0}] ({2}) INCLUDE ({3})
