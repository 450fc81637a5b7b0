-- Ajusta el folio actual del libro gMaestraSAT al mayor NUM_DOC registrado.
UPDATE dbCONF_BLOQ SET FOL_ACT = (SELECT ISNULL(MAX(NUM_DOC), 0) + 1 FROM GMAESTRASAT) WHERE DES_BLOQ = 'gMaestraSAT' AND ESTATUS = 'A'
